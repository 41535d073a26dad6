/*
 * On Awake, builds one child UI object per sprite in icons, named icon0, icon1 and so on, each
 * with a RectTransform and an Image showing that sprite; an empty array creates none.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour   
{
    public Sprite[] icons ;
    private GameObject icon;
    private void Awake()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(this.gameObject.transform);

            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();

            icon.GetComponent<Image>().sprite = icons[i];
        } 
    }

    // Update is called once per frame
    void Update()
    {

    }
}
