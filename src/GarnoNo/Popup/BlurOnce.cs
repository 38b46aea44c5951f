/*
 * Each time the object is enabled, renders the listed cameras once into a half-resolution texture
 * and passes it through the material. It copies the result into the RawImage and switches the
 * cameras off, leaving the captured image in their place until disable turns them back on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace GarnoNo.Popup
{
    public class BlurOnce : MonoBehaviour
    {

        [SerializeField] private List<Camera> cameraList;
        [SerializeField] private RawImage image;
        [SerializeField] private Material material;



        WaitForSeconds waitTime = new WaitForSeconds(.1f);
        WaitForEndOfFrame frameEnd = new WaitForEndOfFrame();
        
        public void OnEnable()
        {
            image.enabled = false;
            StartCoroutine(TakeScreenShot());
        }

        protected IEnumerator TakeScreenShot()
        {
            yield return waitTime;

            yield return frameEnd;
            var screenHeight = (int) (Screen.height * .5f);
            var screenWidth = (int) (Screen.width * .5f);
            var target = RenderTexture.GetTemporary(screenWidth ,screenHeight, 24);
            target.MarkRestoreExpected();

            // Cameras render in ascending depth, so later ones draw over earlier ones in the
            // shared target.
            cameraList = cameraList.OrderBy( p => p.depth ).ToList();
            foreach (Camera c in cameraList)
            {
                c.targetTexture = target;
                c.Render();
            }

            Graphics.Blit(null, target, material);

            //Texture shoot
            Texture2D screenshot = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false );
            screenshot.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
            screenshot.Apply();

            // The previous capture is destroyed before it is replaced, so repeated enables don't
            // pile up textures.
            if (image.texture != null) Destroy(image.texture);
            image.texture = screenshot;
            image.enabled = true;

            foreach (Camera c in cameraList)
            {
                c.targetTexture = null;
                // Disabled cameras stop rendering the scene behind the captured image; OnDisable
                // re-enables each one that still exists.
                c.enabled = false;
            }

            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(target);
        }

        private void OnDisable()
        {
            foreach (Camera c in cameraList)
            {
                if (c != null) c.enabled = true;
            }
        }
    }
}
