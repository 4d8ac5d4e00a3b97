/*
 * Spins a dial for a random duration with the simulation paused, and picks a result from the final
 * dial angle. Initialize draws the duration from the Chaos random state, pauses the simulation and
 * starts SpinCoroutine. Each step, the coroutine rotates the dial by a curve-shaped amount, plays
 * the start, loop, end and beep sounds at set times, and fades in the icon of whichever result
 * range holds the angle. Close maps the same angle to that result's string as the hint, and
 * Shutdown unpauses the simulation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ChaosPopup : Popup
    {
        [Serializable]
        private class ResultData
        {
            public float min;

            public float max;

            public float target;

            public string result;

            public Image icon;
        }

        [SerializeField]
        private RectTransform m_dial;

        [SerializeField]
        private RectTransform m_gradientDial;

        [SerializeField]
        private Image m_eggUnlit;

        [SerializeField]
        private Image m_eggLit;

        [SerializeField]
        private Sprite m_blessingUnlit;

        [SerializeField]
        private Sprite m_blessingLit;

        [SerializeField]
        private AnimationCurve m_curve;

        [SerializeField]
        [EventRef]
        private string m_startAudio;

        [SerializeField]
        [EventRef]
        private string m_loopAudio;

        [SerializeField]
        [EventRef]
        private string m_endAudio;

        [SerializeField]
        [EventRef]
        private string m_beepAudio;

        [SerializeField]
        private float m_loopBegin;

        [SerializeField]
        private float m_loopEnd;

        [SerializeField]
        private List<ResultData> m_results;

        [SerializeField]
        private float m_spinSpeed = 1f;

        [SerializeField]
        private float m_minSpinDuration = 4f;

        [SerializeField]
        private float m_maxSpinDuration = 5f;

        private float mSpinTimer;

        private float mSpinDuration;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            // Pets at max level show the blessing sprites instead of the egg ones.
            if ((data as Entity).GetExtension<PetExt>().IsMaxLevel)
            {
                m_eggUnlit.sprite = m_blessingUnlit;
                m_eggLit.sprite = m_blessingLit;
            }
            using (new Rand.Scope(Rand.StateType.Chaos))
            {
                // The roll is made inside a Rand scope for the Chaos state and lands between the
                // minimum and maximum spin durations.
                mSpinDuration = Rand.Range(m_minSpinDuration, m_maxSpinDuration);
            }
            Game.Instance.Simulation.Pause();
            StartCoroutine(SpinCoroutine());
        }

        private IEnumerator SpinCoroutine()
        {
            yield return new WaitForSecondsRealtime(0.4f);
            EventInstance loopInstance = RuntimeManager.CreateInstance(m_loopAudio);
            RuntimeManager.PlayOneShot(m_startAudio);
            while (mSpinTimer < mSpinDuration)
            {
                // The timer advances by the fixed unscaled delta each frame, not by the frame's
                // own delta.
                mSpinTimer += Time.fixedUnscaledDeltaTime;
                // This fires on the single step where the timer is still below m_loopBegin but one
                // more step would pass it. For example, with m_loopBegin 0.5 and steps of 0.02 it
                // fires when the timer is between 0.48 and 0.5.
                if (mSpinTimer < m_loopBegin && mSpinTimer + Time.fixedUnscaledDeltaTime > m_loopBegin)
                {
                    loopInstance.start();
                }
                // The same one-step test, made m_loopEnd seconds before the end, plays the end
                // sound, then fades out and releases the loop.
                if (mSpinTimer < mSpinDuration - m_loopEnd && mSpinTimer + Time.fixedUnscaledDeltaTime > mSpinDuration - m_loopEnd)
                {
                    RuntimeManager.PlayOneShot(m_endAudio);
                    loopInstance.stop(STOP_MODE.ALLOWFADEOUT);
                    loopInstance.release();
                }
                // Each step rotates by the curve at spin progress (0 to 1) times m_spinSpeed, so
                // the curve's shape sets how the dial speeds up and slows down. The gradient dial
                // gets the same step.
                m_dial.eulerAngles += new Vector3(0f, 0f, m_curve.Evaluate(mSpinTimer / mSpinDuration) * m_spinSpeed);
                m_gradientDial.eulerAngles += new Vector3(0f, 0f, m_curve.Evaluate(mSpinTimer / mSpinDuration) * m_spinSpeed);
                float angle = GetAngle();
                foreach (ResultData result in m_results)
                {
                    if (angle > result.min && angle <= result.max)
                    {
                        // Alpha falls linearly from 1 at target to 0 at min. For example, min 20,
                        // target 50 and angle 35 give 1 - 15/30 = 0.5.
                        result.icon.color = new Color(1f, 1f, 1f, 1f - Mathf.Abs(angle - result.target) / Mathf.Abs(result.min - result.target));
                        // Once the timer reaches the duration, the matching icon blinks three
                        // times with a beep every half second.
                        if (!(mSpinTimer >= mSpinDuration))
                        {
                            continue;
                        }
                        result.icon.color = Color.clear;
                        result.icon.DOColor(Color.white, 0.5f).SetLoops(3);
                        for (int i = 0; i < 3; i++)
                        {
                            RuntimeManager.PlayOneShot(m_beepAudio);
                            yield return new WaitForSecondsRealtime(0.5f);
                        }
                    }
                    else
                    {
                        result.icon.color = Color.clear;
                    }
                }
                yield return null;
            }
        }

        public override void Close(string hint = "")
        {
            // The caller's hint is replaced by the result of the slice the dial stopped in; if no
            // slice matches, the given hint is kept.
            float angle = GetAngle();
            foreach (ResultData result in m_results)
            {
                if (angle > result.min && angle <= result.max)
                {
                    hint = result.result;
                    break;
                }
            }
            base.Close(hint);
        }

        public override void Shutdown()
        {
            base.Shutdown();
            Game.Instance.Simulation.Unpause();
        }

        private float GetAngle()
        {
            // Angles are normalized into [20, 380): anything below 20 gets 360 added, so 10
            // degrees becomes 370, and slices near zero are described with ranges above 360.
            float angle = m_dial.eulerAngles.z % 360f;
            angle += (angle < 20f) ? 360f : 0f;
            return angle;
        }
    }
}
