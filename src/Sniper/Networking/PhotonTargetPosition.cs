/*
 * Syncs a target's position and rotation over Photon. The owner streams both, and in online play
 * remote copies of moving targets ease toward the received pose.
 */
using Sniper.Controllers;
using UnityEngine;

namespace Sniper.Networking
{
    public class PhotonTargetPosition : Photon.MonoBehaviour
    {
        private Vector3 _correctPosition;
        private Quaternion _correctRotation;

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
            }
            else
            {
                // Reads must follow the write order, position then rotation, or the casts fail.
                _correctPosition = (Vector3)stream.ReceiveNext();
                _correctRotation = (Quaternion)stream.ReceiveNext();
            }
        }

        private void Update()
        {
            // Static targets are never adjusted here, so they keep whatever pose they already
            // have.
            if (MainSceneManager.Online && TargetController.IsMovingTarget && !photonView.isMine)
            {
                // Same per-frame easing as the rotation: a factor of Time.deltaTime * 5 of the
                // remaining distance.
                transform.position = Vector3.Lerp(transform.position, _correctPosition, Time.deltaTime * 5);
                transform.rotation = Quaternion.Lerp(transform.rotation, _correctRotation, Time.deltaTime * 5);
            }
        }
    }
}
