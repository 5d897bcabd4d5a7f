using UnityEngine;
using TMPro;

public class EnforceForwardText : MonoBehaviour
{
    TextMeshPro FaceForwardText;

    [SerializeField]
    AnimationCurve bounce;

    // Start is called before the first frame update
    void Start()
    {
        FaceForwardText = GetComponent<TextMeshPro>();
        // Clears any text set in the editor. A TextMeshPro must sit on this object.
        FaceForwardText.text = "";
    }
}
