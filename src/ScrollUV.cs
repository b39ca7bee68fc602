/*
 * Offsets its material's main texture by its own world position so that the pattern seems to stay
 * put as the object moves. With scale 10 and tiling 2, moving 10 units shifts the offset by 2,
 * which is one object width.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour 
{
	new Transform transform;
    

	Material material;
	Vector2 offset;

	public Vector2 offsetScale = Vector3.one;
	void Start () 
	{
		transform = GetComponent<Transform>();
		
		// Reading material gives this renderer its own copy, so the offset does not move other
		// objects' textures.
		material = GetComponent<Renderer>().material;
        offsetScale.x = offsetScale.x * material.GetTextureScale("_MainTex").x / transform.localScale.x;
        offsetScale.y = offsetScale.y * material.GetTextureScale("_MainTex").y / transform.localScale.y;

    }
    void Update()
    {
        offset.x = transform.position.x * offsetScale.x;
        offset.y = transform.position.y * offsetScale.y;
        material.SetTextureOffset("_MainTex", offset);
    }
}
