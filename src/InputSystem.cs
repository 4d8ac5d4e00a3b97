/*
 * Routes player input through per-player stacks of InputContext objects and keeps Rewired
 * controller maps in line with stored data. Process ticks only the top context of each simulation
 * player. AddContext and RemoveContext push and pop contexts, calling Deactivate, Activate and
 * Shutdown in a fixed order. Initialize applies stored maps to controllers already present and
 * subscribes to connect and disconnect events, which Shutdown unsubscribes.
 */
using Rewired;
using Rewired.Data;
using Rewired.Data.Mapping;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Landetor
{
    public class InputSystem : MonoBehaviour
    {
        [System.Serializable]
        public class GlyphLookupData
        {
            public HardwareJoystickMap hardwareJoystickMap;
            public TMP_SpriteAsset spriteAsset;
        }

        /// <summary>
        /// Rewired action ids for pause and restart, which get special handling when stored maps
        /// are restored.
        /// </summary>
        private const int PauseActionId = 67;

        private const int RestartActionId = 68;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; it is raised on
        /// every connect and disconnect.
        /// </summary>
        public event System.Action ControllerChagedEvent = () => { };

        [SerializeField]
        private ControllerDataFiles m_controllerDataFiles;

        [SerializeField]
        private List<GlyphLookupData> m_glyphLookup;

        /// <summary>
        /// Maps each player id to that player's context stack, whose last element is the active
        /// context.
        /// </summary>
        private Dictionary<int, List<InputContext>> mInputContexts = new Dictionary<int, List<InputContext>>();

        /// <summary>
        /// When true, Process ticks no contexts at all.
        /// </summary>
        public bool Disabled { get; set; }

        public void Initialize()
        {
            foreach (Controller controller in ReInput.controllers.Controllers)
            {
                RestoreControllerMap(controller.type, controller.id);
            }

            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        public void Process()
        {
            if (!Disabled)
            {
                for (int playerIndex = 0; playerIndex < Game.Instance.Simulation.PlayerCount; playerIndex++)
                {
                    SimulationPlayer player = Game.Instance.Simulation.GetPlayerByIndex(playerIndex);

                    InputContext context = GetActiveContext(player.ID);

                    if (context != null && context.Active)
                    {
                        // A context that cannot be disabled still ticks while the player's input
                        // is turned off.
                        if (player.InputEnabled || !context.CanBeDisabled)
                        {
                            context.Tick(player);
                        }
                    }
                }
            }
        }

        public void Shutdown()
        {
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
        }

        /// <summary>
        /// Drops all stacks without calling any context hooks.
        /// </summary>
        public void Reset()
        {
            mInputContexts.Clear();
        }

        public bool AddContext(int playerID, InputContext context)
        {
            List<InputContext> inputContextList;

            if (!mInputContexts.TryGetValue(playerID, out inputContextList))
            {
                inputContextList = new List<InputContext>();
                mInputContexts.Add(playerID, inputContextList);
            }

            // A push is refused, returning false, only when the current top is modal and the new
            // context is not. A modal context can stack on a modal one.
            if (context.Modal || inputContextList.Count == 0 || !inputContextList[inputContextList.Count - 1].Modal)
            {
                inputContextList.Add(context);

                SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(playerID);

                // The previous top stays in the list beneath the new context. It is deactivated
                // before the new context activates and shut down only after that.
                if (inputContextList.Count >= 2)
                {
                    inputContextList[inputContextList.Count - 2].Deactivate(player);
                }
                
                context.Activate(player);

                if (inputContextList.Count >= 2)
                {
                    inputContextList[inputContextList.Count - 2].Shutdown(player);
                }

                return true;
            }
            return false;
        }

        public bool RemoveContext(int playerID, InputContext context)
        {
            List<InputContext> inputContextList;

            if (mInputContexts.TryGetValue(playerID, out inputContextList))
            {
                // Hooks run only when removing the top: it is deactivated, the one below is
                // activated, then the removed one shuts down. A context lower in the stack is
                // removed with no hooks at all.
                if (inputContextList.Count > 0 && inputContextList[inputContextList.Count - 1] == context)
                {
                    SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(playerID);
                    context.Deactivate(player);

                    if (inputContextList.Count >= 2)
                    {
                        inputContextList[inputContextList.Count - 2].Activate(player);
                    }

                    context.Shutdown(player);
                }

                // Returns false when the context was not in the stack.
                return inputContextList.Remove(context); 
            }
            return false;
        }

        public void ClearContexts(int playerID)
        {
            List<InputContext> inputContextList;

            if (mInputContexts.TryGetValue(playerID, out inputContextList))
            {
                // Empties the stack without calling Deactivate or Shutdown on its contexts.
                inputContextList.Clear();
            }
        }

        public InputContext GetActiveContext(int playerID)
        {
            List<InputContext> inputContextList;

            if (mInputContexts.TryGetValue(playerID, out inputContextList) && inputContextList.Count > 0)
            {
                // The top of the stack is the active context; the result is null when the player
                // has none.
                return inputContextList[inputContextList.Count - 1];
            }
            return null;
        }

        public string GetJoystickName(Joystick joystick)
        {
            // Prefers the controller name from the data files for this hardware GUID, falling back
            // to the name the hardware reports.
            HardwareJoystickMap hardwareJoystickMap = m_controllerDataFiles.GetHardwareJoystickMap(joystick.hardwareTypeGuid);

            if (hardwareJoystickMap != null)
            {
                return hardwareJoystickMap.ControllerName;
            }
            return joystick.hardwareName;
        }

        public bool GetSpriteAsset(Guid joystickGUID, out TMP_SpriteAsset spriteAsset)
        {
            // Returns the first entry whose hardware map GUID matches.
            foreach (GlyphLookupData glyphLookupData in m_glyphLookup)
            {
                if (glyphLookupData.hardwareJoystickMap.Guid == joystickGUID)
                {
                    spriteAsset = glyphLookupData.spriteAsset;
                    return true;
                }
            }
            spriteAsset = null;
            return false;
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            // Stored maps are applied to the new controller before listeners are told of the
            // change.
            RestoreControllerMap(args.controllerType, args.controllerId);

            ControllerChagedEvent();
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            ControllerChagedEvent();
        }

        private void RestoreControllerMap(ControllerType controllerType, int controllerId)
        {
            // For every Rewired player that owns this controller, each non-empty stored XML map is
            // parsed. If it lacks pause or restart, it gets the player's existing binding for that
            // action, and is then added to the player's maps.
            foreach (Player player in ReInput.players.Players)
            {
                if (player.controllers.ContainsController(controllerType, controllerId))
                {
                    Controller controller = player.controllers.GetController(controllerType, controllerId);

                    GameData.ControllerData controllerData = GameData.Instance.GetControllerMap(controller.hardwareIdentifier);

                    if (controllerData != null)
                    {
                        foreach (string controllerMap in controllerData.values)
                        {
                            if (!string.IsNullOrEmpty(controllerMap))
                            {
                                ControllerMap map = ControllerMap.CreateFromXml(controller.type, controllerMap);

                                // The existing binding is looked up among maps already assigned to
                                // the controller, before this map is added.
                                ActionElementMap pauseMap = player.controllers.maps.GetFirstButtonMapWithAction(controller, PauseActionId, false);

                                if (pauseMap != null && !map.ContainsAction(PauseActionId))
                                {
                                    map.CreateElementMap(pauseMap.actionId, pauseMap.axisContribution, pauseMap.elementIdentifierId, pauseMap.elementType, pauseMap.axisRange, pauseMap.invert);
                                }

                                // In any map with a category id above 0, pause button bindings are
                                // removed, whether stored or just copied. So only maps with
                                // category 0 keep a pause button binding; restart is handled the
                                // same way below.
                                if (map.ContainsAction(PauseActionId) && map.categoryId > 0)
                                {
                                    map.DeleteButtonMapsWithAction(PauseActionId);
                                }

                                ActionElementMap restartMap = player.controllers.maps.GetFirstButtonMapWithAction(controller, RestartActionId, false);

                                if (restartMap != null && !map.ContainsAction(RestartActionId))
                                {
                                    map.CreateElementMap(restartMap.actionId, restartMap.axisContribution, restartMap.elementIdentifierId, restartMap.elementType, restartMap.axisRange, restartMap.invert);
                                }

                                if (map.ContainsAction(RestartActionId) && map.categoryId > 0)
                                {
                                    map.DeleteButtonMapsWithAction(RestartActionId);
                                }

                                player.controllers.maps.AddMap(controller, map);
                            }
                        }
                    }
                }
            }
        }
    }
}
