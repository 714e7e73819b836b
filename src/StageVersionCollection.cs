/*
 * JSON wrapper that holds an integer array under "data", giving JsonUtility an object root.
 */
using System;
using UnityEngine;

[Serializable]
public class StageVersionCollection
{
    public int[] data;
}
