/*
 * Flies a UI-space missile in two phases using a Rigidbody2D. After m_delay it receives one
 * impulse away from m_target. It is then pushed toward m_target with a force that grows over time.
 * Once it is within m_killDistance, emission stops, the body sleeps and the callback given to
 * Initialize runs. Update destroys the object once its particle emitter has no live particles
 * left.
 */
using System;
using UnityEngine;

namespace Landetor
{
  public class Missile : MonoBehaviour
  {
    [SerializeField]
    private float m_speed = 20f;
    [SerializeField]
    private float m_killDistance = 0.5f;
    [SerializeField]
    private float m_minExplosion = 10f;
    [SerializeField]
    private float m_maxExplosion = 10f;
    [SerializeField]
    private float m_delay;
    [SerializeField]
    private ParticleSystem m_emitter;
    [SerializeField]
    private Vector2 m_target;
    private RectTransform mRectTransform;
    private Rigidbody2D mRigidBody;
    private float mTimer;
    private float mAccelerator = 1f;
    private Missile.MissileCallback mCallback;

    public RectTransform RectTransform
    {
      get
      {
        return this.mRectTransform ?? (this.mRectTransform = this.GetComponent<RectTransform>());
      }
    }

    private Rigidbody2D RigidBody
    {
      get
      {
        return this.mRigidBody ?? (this.mRigidBody = this.GetComponent<Rigidbody2D>());
      }
    }

    public virtual void Initialize(Missile.MissileCallback callback)
    {
      this.mCallback = callback;
    }

    private void Update()
    {
      if (this.m_emitter.IsAlive(true))
        return;
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
    }

    private void FixedUpdate()
    {
      // mTimer set to -1 marks that the burst has already happened and the homing phase is active.
      if (this.mTimer != -1f)
      {
        this.mTimer += Time.deltaTime;
        if (this.mTimer > this.m_delay)
        {
          // A rotation about Y applied to (x, y, 0) scales only x by cos θ, and the z part is
          // dropped by the Vector2 cast. For example, an away-vector of (1,1) with θ=60 becomes
          // (0.5,1) before it is normalized.
          this.RigidBody.AddRelativeForce((Vector2) (Quaternion.Euler(0.0f, (float) Rand.Range(-90, 90), 0.0f) * (Vector3) (this.RectTransform.anchoredPosition - this.m_target)).normalized * Rand.Range(this.m_minExplosion, this.m_maxExplosion), ForceMode2D.Impulse);
          this.mTimer = -1f;
        }
      }
      // Sleep() at arrival makes later steps skip this branch while the body stays asleep.
      if (this.mTimer != -1f || this.RigidBody.IsSleeping())
        return;
      Vector2 normalized = (this.m_target - this.RectTransform.anchoredPosition).normalized;
      // mAccelerator starts at 1 and gains the step time on every step, so after 2 s of homing the
      // force is about 3 × m_speed.
      this.RigidBody.AddForce(normalized * this.m_speed * (this.mAccelerator += Time.deltaTime), ForceMode2D.Force);
      if (Vector2.Distance(this.m_target, this.RectTransform.anchoredPosition) >= this.m_killDistance)
        return;
      this.m_emitter.Stop(true, ParticleSystemStopBehavior.StopEmitting);
      this.RigidBody.Sleep();
      // Initialize must have supplied a callback before arrival, since it is invoked unchecked.
      this.mCallback();
    }

    public delegate void MissileCallback();
  }
}
