/*
 * Each frame moves this UI element over toAlign's on-screen position, scales each axis by
 * alignmentVector and adds its starting local position; a zero axis in alignmentVector keeps that
 * axis at its start.
 */
using UnityEngine;

public class NGUIWorldAligner : BaseEntity
{
    public Transform toAlign;
    public Vector3 alignmentVector = Vector3.one;

    Vector3 initialOffset;

    public UIRoot root;
    public Camera gameCamera;

    Vector3 pos;

    protected override void Awake()
    {
        base.Awake();
        initialOffset = transform.localPosition;
    }

    void Update()
    {
        pos = NGUIHelpers.GetWorldPosViaWorldCamToGuiCam(root, gameCamera, toAlign.position);
        pos = Vector3.Scale(pos, alignmentVector);
        transform.localPosition = pos + initialOffset;
    }
}
