/*
 * Takes a photo from the device camera. GetPic starts the live preview and remembers a callback.
 * Take grabs a frame, rotates it upright by the camera's reported angle, and shows it for review.
 * AcceptPic hands the picture to the callback. RejectPic frees it and goes back to the preview.
 * Cancel stops the camera and reports an empty result.
 */
using System;
using UnityEngine;

public class ReportCam : MonoBehaviour {
    public static ReportCam Instance;

    public UITexture camTex;
    public GameObject camPanel;
    public UITexture resultPic;
    public GameObject resPanel;

    private WebCamTexture webcam;
    private Action<CamResult> callback;
    private CamResult res;
    /// <summary>
    /// The preview rotation is multiplied onto the current rotation, so it is applied only on the
    /// first GetPic; applying it again would compound it.
    /// </summary>
    private bool toRotate = true;

    private void Awake() {
        Instance = this;

        webcam = new WebCamTexture(720, 1280, 20);
        camTex.mainTexture = webcam;
        camTex.fixedAspect = true;
    }

    public void GetPic(Action<CamResult> _callback) {
        webcam.Play();

        if(toRotate) {
            // Turns the preview by the opposite of the camera's reported angle so it looks
            // upright.
            camTex.transform.rotation *= Quaternion.AngleAxis(-webcam.videoRotationAngle, Vector3.forward);
            toRotate = false;
        }

        resPanel.SetActive(false);
        camPanel.SetActive(true);
        callback = _callback;
    }

    public void Take() {
        // This 2x2 placeholder survives only if the angle matches none of the cases below. Each
        // case that matches destroys it and builds a sized texture.
        Texture2D pic = new Texture2D(2, 2);
        int x, y;
        if(webcam.videoRotationAngle==0) {
            Destroy(pic);
            pic = new Texture2D(webcam.width, webcam.height);
            pic.SetPixels(webcam.GetPixels());
        } else if(webcam.videoRotationAngle==-90 || webcam.videoRotationAngle==270) {
            Destroy(pic);
            pic = new Texture2D(webcam.height, webcam.width);
            x = pic.width;
            y = pic.height;
            for(int a=0; a<x; a++) {
                for(int b=0; b<y; b++) {
                    // Camera pixel (b, a) goes to (x-1-a, b). For example, a 4x3 camera frame
                    // gives a 3x4 picture, and camera (0,0) lands at (2,0).
                    pic.SetPixel(x-1-a, b, webcam.GetPixel(b, a));
                }
            }
        } else if(webcam.videoRotationAngle==90 || webcam.videoRotationAngle==-270) {
            Destroy(pic);
            pic = new Texture2D(webcam.height, webcam.width);
            x = pic.width;
            y = pic.height;
            for(int a=0; a<x; a++) {
                for(int b=0; b<y; b++) {
                    // The mirror of the case above: camera (b, a) goes to (a, y-1-b), so in a 4x3
                    // frame camera (0,0) lands at (0,3).
                    pic.SetPixel(a, y-1-b, webcam.GetPixel(b, a));
                }
            }
        } else if(webcam.videoRotationAngle==180 || webcam.videoRotationAngle==-180) {
            Destroy(pic);
            pic = new Texture2D(webcam.width, webcam.height);
            x = pic.width;
            y = pic.height;
            
            for(int a=0; a<y; a++) {
                for(int b=0; b<x; b++) {
                    // Both axes are flipped: camera (b, a) goes to (x-1-b, y-1-a).
                    pic.SetPixel(x-1-b, y-1-a, webcam.GetPixel(b, a));
                }
            }
        }
        // Pushes the pixel changes to the texture before it is displayed.
        pic.Apply();

        res = new CamResult();
        res.success = true;
        res.pic = pic;
        resultPic.mainTexture = res.pic;

        webcam.Stop();
        camPanel.SetActive(false);
        resPanel.SetActive(true);
    }

    public void AcceptPic() {
        resPanel.SetActive(false);
        // After this call the picture belongs to the caller's callback.
        callback(res);
    }

    public void RejectPic() {
        resPanel.SetActive(false);
        // The rejected picture was never handed out, so it is let go.
        Destroy(res.pic);
        webcam.Play();
        camPanel.SetActive(true);
    }

    public void Cancel() {
        webcam.Stop();
        camPanel.SetActive(false);
        // The default CamResult is passed without success being set. Nothing is called if GetPic
        // has not registered a callback.
        if(callback!=null)
            callback(new CamResult());
    }
}
