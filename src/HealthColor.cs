/*
 * Serializable pairing of a maximum health count with a text color.
 */
using UnityEngine;

[System.Serializable]
public struct HealthColor
{
  public int MaxHealthCount;
  public Color HealthTextColor;
}
