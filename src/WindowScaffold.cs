/*
 * Stretches the object's collider and sprite to a given width while keeping their heights, and
 * places the object at a point nudged slightly left and down.
 */
using UnityEngine;

public class WindowScaffold : MonoBehaviour
{
    public void Place(Vector3 centerTopPosition, float viewWidth)
    {
        var box = GetComponent<BoxCollider2D>();
        box.size = new Vector2(viewWidth, box.size.y);
        var view = GetComponent<SpriteRenderer>();
        view.size = new Vector2(viewWidth, view.size.y);

        var offset = new Vector3(-0.1f, -0.3f, 0);
        transform.position = centerTopPosition + offset;
    }
}
