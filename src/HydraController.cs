/*
 * Runs one hydra head: its animator triggers, head following, range tests and the head, base and
 * gem entities. Each action coroutine sets IsBusy, fires a trigger, waits a delay assigned from
 * outside, then clears IsBusy; Hydra reads that flag to know when a head is free. FixedUpdate
 * moves the head toward the follow target chosen by m_mode.
 */
namespace Landetor
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class HydraController : MonoBehaviour
  {
    [SerializeField]
    private List<Transform> m_followTargets;

    [SerializeField]
    private float m_followSpeed;

    [SerializeField]
    private Bounds m_breathArea;

    /// <summary>
    /// Index into m_followTargets; a value at or past the list count turns following off.
    /// </summary>
    [SerializeField]
    private int m_mode = 1;

    [SerializeField]
    private float m_barkRange = 10.0f;

    [SerializeField]
    private Entity m_hydra;

    [SerializeField]
    private Entity m_head;

    [SerializeField]
    private Entity m_base;

    [SerializeField]
    private Entity m_gem;

    [SerializeField]
    private Animator m_animator;

    public Entity Head
    {
      get { return m_head; }
    }

    public Entity Gem
    {
      get { return m_gem; }
    }

    public float RiseDelay { get; set; }

    public float HideDelay { get; set; }

    public float BreathDelay { get; set; }

    public float SlamDelay { get; set; }

    public float BarkDelay { get; set; }

    public float FireDelay { get; set; }

    public bool IsBusy { get; private set; }

    /// <summary>
    /// An inactive head is never risen; otherwise the head collider extension's enabled state
    /// decides.
    /// </summary>
    public bool IsRisen
    {
      get
      {
        if (!gameObject.activeSelf)
        {
          return false;
        }

        ColliderExt head = m_head.GetExtension<ColliderExt>();

        return head.IsEnabled;
      }
    }

    /// <summary>
    /// Makes the hydra entity the owner of all three parts.
    /// </summary>
    private void Start()
    {
      m_head.Owner = m_hydra;
      m_base.Owner = m_hydra;
      m_gem.Owner = m_hydra;
    }

    private void FixedUpdate()
    {
      if (m_mode < m_followTargets.Count)
      {
        Transform target = m_followTargets[m_mode];
        // MoveTowards caps each step at deltaTime times m_followSpeed and never overshoots the
        // target.
        m_head.transform.position = Vector3.MoveTowards(m_head.Position, target.position, Time.deltaTime * m_followSpeed);
      }
    }

    /// <summary>
    /// Removes the three part entities and deactivates this object; m_hydra itself is not destroyed
    /// here.
    /// </summary>
    public void Destroy()
    {
      Game.Instance.Simulation.DestroyEntity(m_head);
      Game.Instance.Simulation.DestroyEntity(m_base);
      Game.Instance.Simulation.DestroyEntity(m_gem);

      gameObject.SetActive(false);
    }

    public bool BreathOk(Vector3 position)
    {
      return m_breathArea.Contains(position);
    }

    /// <summary>
    /// Distance is measured from this controller's transform, not from the moving head.
    /// </summary>
    public bool BarkOk(Vector3 position)
    {
      return Vector3.Distance(transform.position, position) < m_barkRange;
    }

    public IEnumerator Rise()
    {
      IsBusy = true;

      m_animator.SetTrigger("rise");

      yield return new WaitForSeconds(RiseDelay);

      IsBusy = false;
    }

    public IEnumerator Hide()
    {
      IsBusy = true;

      m_animator.SetTrigger("hide");

      yield return new WaitForSeconds(HideDelay);

      IsBusy = false;
    }

    public IEnumerator Breath()
    {
      IsBusy = true;

      m_animator.SetTrigger("breath");

      yield return new WaitForSeconds(BreathDelay);

      IsBusy = false;
    }

    public IEnumerator Slam()
    {
      IsBusy = true;

      m_animator.SetTrigger("slam");

      yield return new WaitForSeconds(SlamDelay);

      IsBusy = false;
    }

    /// <summary>
    /// Same duration as Slam; only the animator trigger differs.
    /// </summary>
    public IEnumerator FakeSlam()
    {
      IsBusy = true;

      m_animator.SetTrigger("fake_slam");

      yield return new WaitForSeconds(SlamDelay);

      IsBusy = false;
    }

    public IEnumerator Bark()
    {
      IsBusy = true;

      m_animator.SetTrigger("bark");

      yield return new WaitForSeconds(BarkDelay);

      IsBusy = false;
    }

    public IEnumerator FireOnce()
    {
      IsBusy = true;

      m_animator.SetTrigger("fire");

      yield return new WaitForSeconds(FireDelay);

      IsBusy = false;
    }

    /// <summary>
    /// Fires the trigger twice and stays busy for two FireDelay periods.
    /// </summary>
    public IEnumerator FireTwice()
    {
      IsBusy = true;

      m_animator.SetTrigger("fire");

      yield return new WaitForSeconds(FireDelay);

      m_animator.SetTrigger("fire");

      yield return new WaitForSeconds(FireDelay);

      IsBusy = false;
    }

    /// <summary>
    /// Holds the head busy for a fixed 3 seconds with no animator trigger.
    /// </summary>
    public IEnumerator Idle()
    {
      IsBusy = true;

      yield return new WaitForSeconds(3.0f);

      IsBusy = false;
    }

    /// <summary>
    /// Sends the named custom event to head, base and gem in that order, each at its own position.
    /// </summary>
    public void FireEvent(string name)
    {
      FireHeadEvent(name);
      FireBaseEvent(name);
      FireGemEvent(name);
    }

    public void FireHeadEvent(string name)
    {
      m_head.FireEvent(new EntityEvent.Custom(m_head.Position, name, null));
    }

    public void FireBaseEvent(string name)
    {
      m_base.FireEvent(new EntityEvent.Custom(m_base.Position, name, null));
    }

    public void FireGemEvent(string name)
    {
      m_gem.FireEvent(new EntityEvent.Custom(m_gem.Position, name, null));
    }

    private void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireCube(m_breathArea.center, m_breathArea.size);
    }
  }
} // Landetor
