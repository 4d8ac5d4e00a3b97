/*
 * Runs a boss fight with four HydraController heads as one scripted coroutine. Awake hands every
 * head the shared timing and hides it. Start arms three cooldown timers and starts
 * BehaviorCoroutine, which plays an intro and then picks phases by the entity's HP ratio, raising
 * one, two, three and finally all four heads. Update counts the cooldowns down each frame, and
 * DoBestMove and CanSummon reset them when used. Once the entity is no longer alive, Update stops
 * all behavior coroutines a single time and starts CleanupCoroutine.
 */
namespace Landetor
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class Hydra : MonoBehaviour
  {
    [SerializeField]
    private HydraController m_nwHydra;

    [SerializeField]
    private HydraController m_swHydra;

    [SerializeField]
    private HydraController m_neHydra;

    [SerializeField]
    private HydraController m_seHydra;

    [SerializeField]
    private float m_riseDelay;

    [SerializeField]
    private float m_hideDelay;

    [SerializeField]
    private float m_breathDelay;

    [SerializeField]
    private float m_slamDelay;

    [SerializeField]
    private float m_barkDelay;

    [SerializeField]
    private float m_fireDelay;

    [SerializeField]
    private float m_minRiseDelay;

    [SerializeField]
    private float m_maxRiseDelay;

    /// <summary>
    /// Probability given to Rand.Chance for each preferred move in DoBestMove; when a roll fails,
    /// the next option is tried.
    /// </summary>
    [SerializeField]
    private float m_bestMoveChance = 0.8f;

    /// <summary>
    /// Seconds between summon checks; BehaviorCoroutine halves it once on entering phase 3.
    /// </summary>
    [SerializeField]
    private float m_summonInterval = 30.0f;

    [SerializeField]
    private float m_breathInterval = 10.0f;

    [SerializeField]
    private float m_fireInterval = 10.0f;

    [SerializeField]
    private string m_scaleTag;

    // Cache
    private Entity mEntity;
    private HealthExt mHealthExt;

    // State
    private List<HydraController> mControllers;
    /// <summary>
    /// Keeps Update from starting cleanup more than once.
    /// </summary>
    private bool mDone;
    private float mSummonTimer;
    private float mBreathTimer;
    private float mFireTimer;

    /// <summary>
    /// Counts simulation entities tagged m_scaleTag; CanSummon allows a summon only while this is
    /// below 3.
    /// </summary>
    private int ScaleCount
    {
      get
      {
        return Game.Instance.Simulation.CountEntitiesByTag(m_scaleTag);
      }
    }

    private HydraController GetRandomHydra()
    {
      return mControllers[Rand.Range(0, mControllers.Count)];
    }

    /// <summary>
    /// Shuffles mControllers in place and returns the first head that is neither argument, so
    /// passing one head twice excludes just that head. Because the list is reordered, later index
    /// lookups such as mControllers[0] no longer match the nw/sw/ne/se field order.
    /// </summary>
    private HydraController GetRandomPairHydra(HydraController hydra1, HydraController hydra2)
    {
      mControllers.Shuffle();

      foreach (HydraController hydra in mControllers)
      {
        if (hydra != hydra1 && hydra != hydra2)
        {
          return hydra;
        }
      }

      return null;
    }

    /// <summary>
    /// Timing is copied here, before Start launches any behavior, and every head starts inactive so
    /// its first Rise activates it instead of playing the rise animation.
    /// </summary>
    private void Awake()
    {
      mControllers = new List<HydraController>() { m_nwHydra, m_swHydra, m_neHydra, m_seHydra };

      foreach (HydraController hydra in mControllers)
      {
        hydra.RiseDelay = m_riseDelay;
        hydra.HideDelay = m_hideDelay;
        hydra.BreathDelay = m_breathDelay;
        hydra.SlamDelay = m_slamDelay;
        hydra.BarkDelay = m_barkDelay;
        hydra.FireDelay = m_fireDelay;

        hydra.gameObject.SetActive(false);
      }
    }

    private void Start()
    {
      mSummonTimer = m_summonInterval;
      mBreathTimer = m_breathInterval;
      mFireTimer = m_fireInterval;

      mEntity = GetComponent<Entity>();
      mHealthExt = mEntity.GetExtension<HealthExt>();

      StartCoroutine(BehaviorCoroutine());
    }

    /// <summary>
    /// Timers keep falling below zero until reset; a negative value means that cooldown is ready.
    /// </summary>
    private void Update()
    {
      mSummonTimer -= Time.deltaTime;
      mBreathTimer -= Time.deltaTime;
      mFireTimer -= Time.deltaTime;

      if (!mDone && !mEntity.Alive)
      {
        StopAllCoroutines();
        StartCoroutine(CleanupCoroutine());
        mDone = true;
      }
    }

    private IEnumerator CleanupCoroutine()
    {
      // Only heads that are currently risen get the death popup, placed at the head's visual
      // position, with the first avatar passed along.
      Popup popup = Resources.Load<Popup>("UI/Popups/Death/DeathPopup");
      Entity avatar = Game.Instance.Simulation.Avatars[0];

      foreach (HydraController hydra in mControllers)
      {
        if (hydra.IsRisen)
        {
          VisualExt visual = hydra.Head.GetExtension<VisualExt>();
          Game.Instance.PopupManager.CreatePopup(popup, hydra.Head, avatar, visual.Position, hydra.Head);
        }
      }

      // A realtime wait, so the pause is not stretched or frozen by Time.timeScale.
      yield return new WaitForSecondsRealtime(2.5f);

      foreach (HydraController hydra in mControllers)
      {
        hydra.Destroy();
      }

      mEntity.FireEvent(new EntityEvent.Custom(mEntity.Position, "end", mEntity.KillerOrigin));
    }

    private IEnumerator BehaviorCoroutine()
    {
      yield return new WaitForSeconds(2.0f);

      mEntity.FireEvent(new EntityEvent.Custom(mEntity.Position, "intro", null));

      yield return new WaitForSeconds(2.0f);

      // No shuffle has run yet, so this is m_swHydra; it rises vulnerable and slams once before
      // hiding.
      HydraController hydra = mControllers[1];

      yield return Rise(hydra, true);
      yield return new WaitForSeconds(1.0f);

      mEntity.FireEvent(new EntityEvent.Custom(mEntity.Position, "begin", null));

      yield return hydra.Slam();
      yield return hydra.Hide();

      // Passing the same head twice picks any head other than the intro head.
      hydra = GetRandomPairHydra(hydra, hydra);

      // phase 1
      while (mHealthExt.HPRatio > 0.75f)
      {
        // A whole rise-act-hide cycle runs before HP is checked again, so a phase only ends
        // between cycles.
        yield return Phase1(hydra);
        hydra = GetRandomHydra();
      }

      // phase 2
      while (mHealthExt.HPRatio > 0.50f)
      {
        // Two distinct heads; only the first rises vulnerable inside Phase2.
        HydraController hydra2 = GetRandomPairHydra(hydra, null);
        yield return Phase2(hydra, hydra2);
        hydra = GetRandomHydra();
      }

      // phase 3
      m_summonInterval /= 2.0f;

      // Phase 3 runs with the halved summon interval, e.g. 30 s becomes 15 s, so CanSummon comes
      // round twice as often.
      while (mHealthExt.HPRatio > 0.25f)
      {
        HydraController hydra2 = GetRandomPairHydra(hydra, null);
        // Excluding both earlier picks gives three distinct heads.
        HydraController hydra3 = GetRandomPairHydra(hydra, hydra2);
        yield return Phase3(hydra, hydra2, hydra3);
        hydra = GetRandomHydra();
      }

      // phase 4
      int vulnerable = Rand.RangeInclusive(0, 3);
      // One head, picked by the roll in 0..3, rises with its gem toggle on. The first three rise
      // in parallel with random gaps, and only the last rise is awaited.
      StartCoroutine(Rise(mControllers[0], vulnerable == 0));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));

      StartCoroutine(Rise(mControllers[1], vulnerable == 1));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));

      StartCoroutine(Rise(mControllers[2], vulnerable == 2));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));

      yield return Rise(mControllers[3], vulnerable == 3);

      // Two heads slam and two fake-slam; the coroutine waits only on the last one.
      StartCoroutine(mControllers[0].FakeSlam());
      StartCoroutine(mControllers[1].Slam());
      StartCoroutine(mControllers[2].FakeSlam());
      yield return mControllers[3].Slam();

      // Each frame, any head that is not busy starts a new Phase4 action, so the four heads act on
      // their own until death. StopAllCoroutines in Update ends this loop.
      while (mEntity.Alive)
      {
        if (!mControllers[0].IsBusy)
        {
          StartCoroutine(Phase4(mControllers[0]));
        }

        if (!mControllers[1].IsBusy)
        {
          StartCoroutine(Phase4(mControllers[1]));
        }

        if (!mControllers[2].IsBusy)
        {
          StartCoroutine(Phase4(mControllers[2]));
        }

        if (!mControllers[3].IsBusy)
        {
          StartCoroutine(Phase4(mControllers[3]));
        }

        yield return null;
      }
    }

    /// <summary>
    /// One vulnerable head rises, summons if CanSummon allows it, still does a best move
    /// afterwards, then hides.
    /// </summary>
    private IEnumerator Phase1(HydraController hydra)
    {
      yield return Rise(hydra, true);

      if (CanSummon())
      {
        yield return Summon(hydra);
      }

      yield return DoBestMove(hydra);
      yield return hydra.Hide();
    }

    private IEnumerator Phase2(HydraController hydra1, HydraController hydra2)
    {
      StartCoroutine(Rise(hydra1, true));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      yield return Rise(hydra2, false);

      StartCoroutine((CanSummon()) ? Summon(hydra1) : DoBestMove(hydra1));
      StartCoroutine(DoBestMove(hydra2));

      // Polls every frame because the actions run as separate coroutines; IsBusy clears only when
      // each controller's own wait ends.
      while (hydra1.IsBusy || hydra2.IsBusy)
      {
        yield return null;
      }

      StartCoroutine(hydra1.Hide());
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      yield return hydra2.Hide();
    }

    private IEnumerator Phase3(HydraController hydra1, HydraController hydra2, HydraController hydra3)
    {
      StartCoroutine(Rise(hydra1, true));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      StartCoroutine(Rise(hydra2, false));
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      yield return Rise(hydra3, false);

      StartCoroutine((CanSummon()) ? Summon(hydra1) : DoBestMove(hydra1));
      StartCoroutine(DoBestMove(hydra2));
      StartCoroutine(DoBestMove(hydra3));

      while (hydra1.IsBusy || hydra2.IsBusy || hydra3.IsBusy)
      {
        yield return null;
      }

      StartCoroutine(hydra1.Hide());
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      StartCoroutine(hydra2.Hide());
      yield return new WaitForSeconds(Rand.Range(m_minRiseDelay, m_maxRiseDelay));
      yield return hydra3.Hide();
    }

    /// <summary>
    /// With max 12 the roll covers 0..12, so bark, fire once and slam each have a 1 in 13 chance
    /// and idle has 10 in 13.
    /// </summary>
    private IEnumerator Phase4(HydraController hydra)
    {
      if (CanSummon())
      {
        yield return hydra.Slam();
      }
      else
      {
        yield return DoBestMove(hydra, 12);
      }
    }

    /// <summary>
    /// Sets the gem's BehaviorExt Toggle before rising. An inactive head is activated and waited on
    /// for RiseDelay; an active one plays HydraController.Rise.
    /// </summary>
    private IEnumerator Rise(HydraController hydra, bool vulnerable = false)
    {
      BehaviorExt extension = hydra.Gem.GetExtension<BehaviorExt>();
      extension.Toggle = vulnerable;

      if (!hydra.gameObject.activeSelf)
      {
        hydra.gameObject.SetActive(true);
        yield return new WaitForSeconds(hydra.RiseDelay);
      }
      else
      {
        yield return hydra.Rise();
      }
    }

    /// <summary>
    /// Every path through the loop body ends in break or yield break, so only the first avatar is
    /// checked, and an empty avatar list does nothing. The order is breath (in area and cooldown
    /// ready), then bark (in range), then fire twice (cooldown ready), then a random roll; with max
    /// 1 that roll is bark or fire once at 1 in 2 each.
    /// </summary>
    private IEnumerator DoBestMove(HydraController hydra, int max = 1)
    {
      foreach (Entity avatar in Game.Instance.Simulation.Avatars)
      {
        Vector3 position = avatar.Position;

        if (hydra.BreathOk(position) && Rand.Chance(m_bestMoveChance) && mBreathTimer < 0.0f)
        {
          mBreathTimer = m_breathInterval;
          yield return hydra.Breath();
          break;
        }

        if (hydra.BarkOk(position) && Rand.Chance(m_bestMoveChance))
        {
          yield return hydra.Bark();
          break;
        }

        if (Rand.Chance(m_bestMoveChance) && mFireTimer < 0.0f)
        {
          mFireTimer = m_fireInterval;
          yield return hydra.FireTwice();
          break;
        }

        switch (Rand.RangeInclusive(0, max))
        {
          case 0:
            yield return hydra.Bark();
            yield break;
          case 1:
            yield return hydra.FireOnce();
            yield break;
          case 2:
            yield return hydra.Slam();
            yield break;
          default:
            yield return hydra.Idle();
            yield break;
        }
      }
    }

    private IEnumerator Summon(HydraController hydra)
    {
      yield return hydra.Slam();
      yield return hydra.Slam();
    }

    /// <summary>
    /// An expired cooldown is used up even when ScaleCount is 3 or more and false comes back, so a
    /// refused summon still waits a full interval.
    /// </summary>
    private bool CanSummon()
    {
      if (mSummonTimer < 0.0f)
      {
        mSummonTimer = m_summonInterval;
        return ScaleCount < 3;
      }

      return false;
    }
  }
} // Landetor
