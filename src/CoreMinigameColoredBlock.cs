using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints an image by mixing the colours of all targets attached to it, falling back to
/// _defaultColor when none remain.
/// </summary>
public class CoreMinigameColoredBlock : MonoBehaviour
{
    [SerializeField] private Color _defaultColor = Color.white;
    [SerializeField] private Image _imageToColor;

    [SerializeField] private List<CoreMinigameTarget> _connectedTargets;

    public void ConnectTarget(CoreMinigameTarget target)
    {
        _connectedTargets.Add(target);

        var mixedColor = Color.white;

        // The mix is applied in list order starting from white; with blendWeight 1 the last
        // connected target's colour wins outright, and with 0.5 red then blue gives (1,0.5,0.5)
        // and then (0.5,0.25,0.75), so the order matters.
        foreach (var connectedTarget in _connectedTargets)
        {
            mixedColor = WeightedMix(mixedColor, connectedTarget.GetColor(), blendWeight);
        }

        _imageToColor.color = mixedColor;
    }

    public void RemoveTarget(CoreMinigameTarget target)
    {
        // Only the first matching entry is removed, so a target added twice stays connected once.
        _connectedTargets.Remove(target);

        if (_connectedTargets.Count == 0)
        {
            _imageToColor.color = _defaultColor;
            return;
        }

        var mixedColor = Color.white;
        foreach (var connectedTarget in _connectedTargets)
        {
            mixedColor = WeightedMix(mixedColor, connectedTarget.GetColor(), blendWeight);
        }
        _imageToColor.color = mixedColor;
    }
    private Color WeightedMix(Color c1, Color c2, float weight)
    {
        // Убедимся, что вес находится в диапазоне 0 <= weight <= 1
        weight = Mathf.Clamp01(weight);

        // Выполняем взвешенное смешивание
        return c1 * (1f - weight) + c2 * weight;
    }
    [Range(0f, 1f)] public float blendWeight = 1f; // 0 = первый цвет, 1 = второй цвет
}
