/*
 * Syncs a camera rotation over Photon: the owner writes its rotation, and remote copies ease
 * toward the last received value.
 */
using Sniper.Controllers;
using UnityEngine;

namespace Sniper.Networking
{
    public class PhotonCameraRotation : Photon.MonoBehaviour
    {
        private Quaternion _correctCamRotation;

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                stream.SendNext(transform.rotation);
            }
            else
            {
                _correctCamRotation = (Quaternion)stream.ReceiveNext();
            }
        }

        private void Update()
        {
            if (MainSceneManager.Online && !photonView.isMine)
            {
                // Moves a fraction of Time.deltaTime * 5 of the remaining gap each frame, about
                // 0.083 at 60 frames per second. This smooths the motion rather than snapping.
                transform.rotation = Quaternion.Lerp(transform.rotation, _correctCamRotation, Time.deltaTime * 5);
            }
        }
    }
}
