// Stand-in for the BoundBoxes asset script BoundBoxes_BoundBox, which outlines a selected object's bounds (headless: plain state, no outline drawn).
using UnityEngine;

public class BoundBoxes_BoundBox : MonoBehaviour
{
    public bool colliderBased;
    public Color lineColor;
}
