/*
 * Plays the end-of-run sequence when the simulation raises a GameOver event. It pauses play, fades
 * the HUD, and drops each unlocked relic from the first player's inventory around every player. It
 * then shows a stats popup and restarts the game once that popup reports a hint. Initialize and
 * Shutdown must be paired so the handler is registered only for the manager's lifetime.
 */
namespace Landetor
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    public class GameOverManager : MonoBehaviour
    {
        /// <summary>
        /// Static scratch lists live across runs; the dropped list is emptied for each player and
        /// both are emptied at the very end of the coroutine.
        /// </summary>
        static List<ItemData> sDroppableItems = new List<ItemData>();
        static List<Entity> sDroppedItems = new List<Entity>();

        [SerializeField] private Entity m_droppedRelicPrefab = null;
        [SerializeField] private Popup m_statsPopup = null;

        public void Initialize()
        {
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.GameOver, OnGameOver);
        }

        public void Shutdown()
        {
            Game.Instance.Simulation.UnregisterEvent(SimulationEvent.EventType.GameOver, OnGameOver);
        }

        void OnGameOver(SimulationEvent simEvent)
        {
            var gameOverEvent = simEvent as SimulationEvent.GameOver;
            StartCoroutine(GameOverCoroutine(gameOverEvent.Win));
        }

        IEnumerator GameOverCoroutine(bool win)
        {
            // Only the first player's items are gathered, because the loop breaks after one pass.
            foreach (var player in Game.Instance.Simulation.Players)
            {
                InventoryExt.GetItems(player.Avatar, sDroppableItems, true);
                break;
            }

            Game.Instance.Simulation.Pause();

            Game.Instance.Hud.FadeOut();
            Game.Instance.Hud.ResourcePanel.BossHPBar.Shutdown();
            Game.Instance.Hud.Letterbox(false, 1f);
            Game.Instance.PopupManager.CloseAllPopupsNow();

            if (!win)
            {
                Game.Instance.Hud.Flash(Color.white);
                Game.Instance.Simulation.CameraController.CameraGrayscale.SetGrayscale(true);
                // Realtime waits are used because the simulation is paused here and timeScale is
                // halved below.
                yield return new WaitForSecondsRealtime(1f);
            }

            Time.timeScale = 0.5f;
            Game.Instance.AudioManager.GameOver();

            foreach (var player in Game.Instance.Simulation.Players)
            {
                var camera = player.Avatar.GetComponentInChildren<Camera>();
                if (camera)
                {
                    camera.enabled = true;
                }

                // Cleared per player so the ring layout below counts only this player's relics.
                sDroppedItems.Clear();
                foreach (var item in sDroppableItems)
                {
                    if (!item.IsUnlocked)
                        continue;

                    // Skips locked items and items whose hint flags lack the Relic bit.
                    if ((item.Hint & ItemData.ItemHint.Relic) == 0)
                        continue;

                    using (new ItemExt.ItemDataScope(item))
                    {
                        var droppedRelic = Game.Instance.Simulation.SpawnEntity(m_droppedRelicPrefab, player.Avatar.Position, Quaternion.identity, -1);
                        sDroppedItems.Add(droppedRelic);
                    }
                }

                for (int i = 0; i < sDroppedItems.Count; ++i)
                {
                    var droppedItem = sDroppedItems[i];

                    var mover = droppedItem.GetExtension<MoverExt>();
                    if (mover != null)
                    {
                        // Relics are spaced evenly on a circle of radius 3. For example, 4 relics
                        // give angles 0, 90, 180 and 270 degrees. The integer division truncates,
                        // so 7 relics end up 51 degrees apart.
                        float degrees = i * (360 / sDroppedItems.Count);
                        var dropPosition = transform.LocalToWorldPoint(new Vector3(Mathf.Cos(degrees * Mathf.Deg2Rad) * 3f, 0f, Mathf.Sin(degrees * Mathf.Deg2Rad) * 3f));
                        // The ring offset is added to the relic's spawn point and snapped to the
                        // nearest walkable position for its agent type before launch.
                        dropPosition = Simulation.GetNearestWalkablePosition(dropPosition + droppedItem.Position, droppedItem.AgentTypeID);
                        mover.Launch(dropPosition, Rand.Range(4, 5), 80f, false);
                    }
                }
            }

            var popup = Game.Instance.PopupManager.CreatePopup(m_statsPopup, sDroppableItems, Game.Instance.Simulation.Players[0].Avatar, Camera.main.transform.position);
            // Waits until the stats popup sets a non-empty Hint before restarting.
            while (string.IsNullOrEmpty(popup.Hint))
                yield return null;

            Game.Instance.Restart();

            yield return new WaitForSecondsRealtime(1f);
            Game.Instance.Simulation.CameraController.CameraGrayscale.SetGrayscale(false);
            Game.Instance.Simulation.Unpause();

            // The scratch lists are emptied only after the popup has closed and the restart has
            // run.
            sDroppableItems.Clear();
            sDroppedItems.Clear();
        }
    }
}
