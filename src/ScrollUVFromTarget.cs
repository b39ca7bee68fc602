/*
 * Offsets a material's main texture by another transform's world position, with the same tiling
 * and scale correction as ScrollUV, plus a fixed 0.5 shift on x.
 */
using UnityEngine;

public class ScrollUVFromTarget : MonoBehaviour
{
    public Transform target;
    public Transform transform;
    public Material currentMaterial { get; private set; }

    Vector2 offset;

    public Vector2 offsetScale = Vector3.one;
    
    void Awake()
    {
        transform = GetComponent<Transform>();
        if (currentMaterial == null)
        {
            // Copying the shared material lets this renderer scroll without moving the texture on
            // other renderers that share it.
            currentMaterial = Instantiate(GetComponent<Renderer>().sharedMaterial);
        }
        GetComponent<Renderer>().sharedMaterial = currentMaterial;

        offsetScale.x = offsetScale.x * currentMaterial.GetTextureScale("_MainTex").x / transform.localScale.x;
        offsetScale.y = offsetScale.y * currentMaterial.GetTextureScale("_MainTex").y / transform.localScale.y;

    }

    void Update()
    {
        offset.x = target.position.x * offsetScale.x + 0.5f;
        offset.y = target.position.y * offsetScale.y;
        currentMaterial.SetTextureOffset("_MainTex", offset);
    }
}
