/*
 * PlayAudio plays the configured one-shot sound and shakes the simulation camera with fixed
 * parameters.
 */
using UnityEngine;

namespace Landetor
{
    public class RetaliationPopup : Popup
    {
        [FMODUnity.EventRef]
        [SerializeField]
        private string m_audio;

        public void PlayAudio()
        {
            FMODUnity.RuntimeManager.PlayOneShot(m_audio);
            Game.Instance.Simulation.CameraController.Shake(.25f, .3f);
        }
    }
}
