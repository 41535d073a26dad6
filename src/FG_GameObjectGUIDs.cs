/*
 * Keeps hidden serialized arrays of GUID strings and objects, and sets a shared static _dirty flag
 * to true whenever an instance is constructed, awakened, disabled or destroyed.
 */
using System;
using UnityEngine;

public class FG_GameObjectGUIDs : MonoBehaviour
{
    private FG_GameObjectGUIDs() { _dirty = true; }
    void Awake() { _dirty = true; }
    void OnDisable() { _dirty = true; }
    void OnDestroy() { _dirty = true; }

    [NonSerialized] public static bool _dirty = true;

    [HideInInspector]
    public string[] guids = { };
    [HideInInspector]
    public UnityEngine.Object[] objects = { };
}
