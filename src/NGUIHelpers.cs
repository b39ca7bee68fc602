/*
 * Converts positions between screen, viewport, world and UI root coordinates.
 */
using UnityEngine;

public class NGUIHelpers  
{
    public static Vector2 GetScreenSize(UIRoot uiRoot) 
    {
        // Example: a 1920×1080 screen with activeHeight 540 gives a ratio of 0.5 and a size of
        // 960×540.
        var ratio = (float)uiRoot.activeHeight / (float)Screen.height;
        return new Vector2(Mathf.Ceil(Screen.width * ratio), Mathf.Ceil(Screen.height * ratio)); 
    }
    
    public static Vector3 GetScreenToGuiSpace(Vector3 pos, Transform localSpace, Camera cameraNGUI) 
    {
        // Clamping pins off-screen positions to the nearest screen edge.
        pos.x = Mathf.Clamp01(pos.x / Screen.width);
        pos.y = Mathf.Clamp01(pos.y / Screen.height);

        Vector3 worldPos = cameraNGUI.ViewportToWorldPoint(pos);
    
        return localSpace.InverseTransformPoint(worldPos);
    }
    
    public static Vector3 GetWorldPosViaWorldCamToGuiCam(UIRoot uiRoot, Camera camScene, Vector3 posWorld) 
    {
        var posViewport = camScene.WorldToViewportPoint(posWorld);
        
        var resultPos = new Vector3(posViewport.x, posViewport.y, 0);
               
        var size = GetScreenSize(uiRoot);
        
        resultPos.x = resultPos.x * size.x;
        resultPos.y = resultPos.y * size.y;
        
        // Recentring puts the screen middle at 0: viewport 0.5 becomes half the width, which is
        // then subtracted.
        resultPos.x = resultPos.x - (size.x * 0.5f);
        resultPos.y = resultPos.y - (size.y * 0.5f);

        resultPos.z = 0;
    
        return resultPos;
    }

    public static Vector3 GetScreenToWorld2D(Camera cam, Vector3 touchPos, Vector3 dir, float offset)
    {
        Ray ray = cam.ScreenPointToRay(touchPos);

        // The plane faces along dir and passes through dir times offset.
        Plane facingPlane = new Plane(dir, Vector3.zero + dir * offset);
        float rayDistance = 0f;

        if (facingPlane.Raycast(ray, out rayDistance))
        {
            Vector3 worldHit = ray.GetPoint(rayDistance);
            return worldHit;
        }
        // A ray parallel to the plane or pointing away from it gives zero, which cannot be told
        // apart from a real hit at the origin.
        return Vector3.zero;
    }
}
