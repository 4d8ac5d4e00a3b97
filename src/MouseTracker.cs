/*
 * Nudges a tracker a small, fixed distance from its starting position toward the mouse's world
 * point.
 */
using UnityEngine;

namespace Landetor
{
  public class MouseTracker : MonoBehaviour
  {
    [SerializeField]
    private RectTransform m_tracker;
    private Vector2 mPosition;

    private void Awake()
    {
      this.mPosition = (Vector2) this.m_tracker.position;
    }

    private void Update()
    {
      Vector2 worldCoordinates = Game.Instance.Simulation.CameraController.GetWorldCoordinates((Vector2) Input.mousePosition);
      // The offset is a unit direction divided by 15, so the tracker sits 1/15 unit from its start
      // at any distance, and at its start when the mouse is exactly there.
      this.m_tracker.position = (Vector3) (this.mPosition + (worldCoordinates - this.mPosition).normalized / 15f);
    }
  }
}
