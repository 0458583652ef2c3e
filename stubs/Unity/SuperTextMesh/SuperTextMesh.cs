// Stand-in for Super Text Mesh: a component holding its text. Nothing is rendered here, so Read,
// which would start drawing the text, has nothing to do.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    [SerializeField] private string _text = "";

    public string text
    {
        get => _text;
        set => _text = value ?? "";
    }

    public void Read() { }
}
