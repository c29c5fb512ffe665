/*
 * Singleton component that captures a cropped frame from the first active camera and passes it to
 * listeners. CaptureOnce starts a coroutine that waits for the frame to finish, renders that
 * camera into a temporary screen-sized RenderTexture, copies a fixed viewport sub-rectangle into a
 * new RGB24 texture, then restores the camera and releases the render target. Results reach
 * callers only through CapturedEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public  class ScreenCapture : MonoBehaviour {

    private static ScreenCapture instance;

    public static  ScreenCapture Instance
    {
        get
        {
            // Reuses a scene instance if one exists; only when none is found is a new GameObject
            // created with the component.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ScreenCapture)) as ScreenCapture;
            }
            if (instance == null)
            {
                GameObject obj=new GameObject("ScreenCapture");
                instance = obj.AddComponent(typeof(ScreenCapture)) as ScreenCapture;
                Logger.Log("ScreenCapture was Generated Automaticly");
            }
            return instance;
        }
    }

 public  Texture2D tex;

   
  public delegate  void onCaptured( Texture2D tex);
    public event onCaptured CapturedEvent;
    IEnumerator Capture()
    {
      
        // Pixels are read after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
       
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);

        Camera[] cameras = FindObjectsOfType<Camera>();
        Camera mainCamera = null;

        if (cameras.Length == 0)
        {
            yield break;
        }
        // Takes the first camera whose own GameObject is active, in FindObjectsOfType order.
        for (int i = 0; i < cameras.Length; i++)
        {
            if (cameras[i].gameObject.activeSelf)
            {
                mainCamera = cameras[i];
                break;
            }
        }
        // With no usable camera the coroutine ends without raising the event.
        if (mainCamera == null)
        {
            yield break;
        }
        RenderTexture rt = new RenderTexture((int) rect.width, (int) rect.height, 0);
        mainCamera.targetTexture = rt;

        mainCamera.Render();

        //计算截图剪裁范围
        Vector3 capturePositionLD = mainCamera.ViewportToScreenPoint(new Vector3(0.089999974f, 0.100000024f, -mainCamera.transform.position.z));
        Vector3 capturePositionRU = mainCamera.ViewportToScreenPoint(new Vector3(0.94f, 1f, -mainCamera.transform.position.z));
        // Truncated differences of the two corners; at a width of 1000 the corners fall near 90
        // and 940, giving 850.
        int captureWidth = (int)(capturePositionRU.x - capturePositionLD.x);
        int captureHeight = (int)(capturePositionRU.y - capturePositionLD.y);

        // ReadPixels copies from the active RenderTexture, so it must be set first.
        RenderTexture.active = rt;

        //创建Texture2D保存截图
        Texture2D screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);

        screenShot.ReadPixels(new Rect(capturePositionLD.x, capturePositionLD.y, captureWidth, captureHeight), 0, 0);
        screenShot.Apply();
        // Camera output and the active target are reset before the RenderTexture is destroyed.
        mainCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        if (CapturedEvent != null)
        {
            Logger.Log("Captured Complete!");
            CapturedEvent(screenShot);
            
        }
    }
    public void CaptureOnce()
    {
        StartCoroutine(Capture());
    }

    
    
}
