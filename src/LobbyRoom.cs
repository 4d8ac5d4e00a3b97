/*
 * The lobby room: on its first visit outside active play it removes every player avatar, and on
 * each activation it sets the zone music's "#NPC" parameter to the number of met or unlocked
 * characters. It also hooks the next zone load so that, if play is under way, avatar timers reset
 * and the delve counter grows.
 */
namespace Landetor
{
    public class LobbyRoom : Room
    {
        public override void Activate(Direction direction)
        {
            base.Activate(direction);

            if(mVisitCount == 1) //first visit
            {
                if (Game.Instance.State != Game.GameState.Playing)
                {
                    for(int i = 0; i < Game.Instance.Simulation.PlayerCount; ++i)
                    {
                        SimulationPlayer player = Game.Instance.Simulation.GetPlayerByIndex(i);
                        if(player.Avatar != null)
                        {
                            player.DestroyAvatar();
                        }
                    }
                }
            }

            // Seven checks each add one, so the value ranges from 0 to 7; most need an upgrade
            // above zero, but the apprentice needs more than 5 and the priestess more than 2. For
            // example, blacksmith rescued plus priestess at 3 gives 2.
            float npcCount = 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.blacksmith_rescued) > 0 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.apprentice_met) > 5 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.peasant1_unlocked) > 0 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.peasant2_unlocked) > 0 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.peasant4_unlocked) > 0 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.shop_loyalty_program) > 0 ? 1 : 0;
            npcCount += GameData.Instance.GetUpgradeValue(Upgrade.priestess_met) > 2 ? 1 : 0;

            Game.Instance.AudioManager.SetMusicParameter(Game.Instance.Simulation.Zone.Data.MusicPath, "#NPC", npcCount);
        }

		public override void Initialize()
		{
			base.Initialize();
            // Registered once per Initialize and removed by the handler itself, so it runs for one
            // zone load only.
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
		}

        private void OnZoneLoadBegin(SimulationEvent simEvent)
        {
            if (Game.Instance.State == Game.GameState.Playing)
            {
                for (int i = 0; i < Game.Instance.Simulation.Avatars.Count; ++i)
                {
                    var stats = Game.Instance.Simulation.Avatars[i].GetExtension<StatsExt>();
                    if (stats != null)
                    {
                        stats.SetTimer(0.0f);
                    }
                }
                GameData.Instance.IncrementUpgradeValue(Upgrade.delve_count, 1);
            }
            Game.Instance.Simulation.UnregisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
        }
    }
}
