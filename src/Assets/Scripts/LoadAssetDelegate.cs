/*
 * Delegate type for a function that takes a path and System.Type and returns a UnityEngine.Object.
 */
using UnityEngine;

public delegate Object LoadAssetDelegate(string path, System.Type type);
