/*
 * Records one player's Rewired input per simulation frame to a JSON file and plays it back through
 * the player's first custom controller. While recording, each tick captures button presses,
 * releases and changed axes in the Default category, and Save writes them to Replay.json in the
 * save path. Every zone load resets the mode. If the replay file exists when loading ends,
 * playback starts and feeds each recorded frame's inputs on the tick with the same frame number.
 * BeginRecording must therefore be called after a zone has finished loading, or the next load ends
 * the recording.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Rewired;

namespace Landetor
{
    public class ReplayController
    {
        [System.Serializable]
        public class InputData
        {
            public string actionName;
            public InputActionEventType eventType;
            public float axis;
        }

        [System.Serializable]
        public class FrameData
        {
            public List<InputData> inputs = new List<InputData>();

            public int frame;

            public void AddInput(InputData inputData)
            {
                inputs.Add(inputData);
            }
        }

        [System.Serializable]
        public class ReplayData
        {
            public List<FrameData> frameData = new List<FrameData>();

            public void AddInput(InputData inputData)
            {
                FrameData lastFrameData = null;

                // Groups inputs by frame: a new record starts only when the list is empty or the
                // last record is for an earlier frame. So all inputs of one tick share one record,
                // and records stay in frame order.
                if (frameData.Count == 0 || (frameData[frameData.Count - 1].frame < Game.Instance.Simulation.FrameCount))
                {
                    lastFrameData = new FrameData()
                    {
                        frame = Game.Instance.Simulation.FrameCount
                    };

                    frameData.Add(lastFrameData);
                }
                else
                {
                    lastFrameData = frameData[frameData.Count - 1];
                }

                lastFrameData.AddInput(inputData);
            }
        }

        private enum ModeType
        {
            None,
            Reading,
            Writing
        }

        /// <summary>
        /// Index of the next frame record to play back.
        /// </summary>
        private int mIndex;

        private ModeType mMode;

        private SimulationPlayer mPlayer;

        private CustomController mCustomController;

        private ReplayData mReplayData;

        public string Filename
        {
            get
            {
                return Path.Combine(GameData.Instance.SavePath, "Replay.json");
            }
        }

        public void Initialize(SimulationPlayer player)
        {
            mPlayer = player;
            // Playback drives the first custom controller assigned to the player.
            mCustomController = mPlayer.Input.controllers.CustomControllers[0];

            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.Tick, OnSimTick);
        }

        public void Shutdown()
        {
        }

        public void BeginRecording()
        {
            mMode = ModeType.Writing;
            mReplayData = new ReplayData();
        }

        public void Save()
        {
            if (mMode == ModeType.Writing)
            {
                try
                {
                    // Overwrites any existing replay file. A failure is logged, and the recording
                    // stays in memory.
                    using (TextWriter tw = File.CreateText(Filename))
                    {
                        tw.Write(JsonUtility.ToJson(mReplayData, true));
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }

        private void OnZoneLoadBegin(SimulationEvent simEvent)
        {
            mIndex = 0;
            // Any recording or playback in progress stops when a zone starts loading.
            mMode = ModeType.None;
        }

        private void OnZoneLoadEnd(SimulationEvent simEvent)
        {
            // An existing replay file turns the loaded zone into playback and replaces the
            // in-memory data.
            if (File.Exists(Filename))
            {
                mMode = ModeType.Reading;

                using (TextReader textReader = File.OpenText(Filename))
                {
                    mReplayData = JsonUtility.FromJson<ReplayData>(textReader.ReadToEnd());
                }
            }
        }

        private void OnSimTick(SimulationEvent simEvent)
        {
            if (mMode == ModeType.Writing)
            {
                foreach (InputAction action in ReInput.mapping.ActionsInCategory("Default", true))
                {
                    if (action.type == InputActionType.Button)
                    {
                        // A press takes precedence: a button reported both down and up in the same
                        // tick records only the press.
                        if (mPlayer.Input.GetButtonDown(action.id))
                        {
                            mReplayData.AddInput(new InputData()
                            {
                                actionName = action.name,
                                eventType = InputActionEventType.ButtonJustPressed
                            });
                        }
                        else if (mPlayer.Input.GetButtonUp(action.id))
                        {
                            mReplayData.AddInput(new InputData()
                            {
                                actionName = action.name,
                                eventType = InputActionEventType.ButtonJustReleased
                            });
                        }
                    }
                    else if (action.type == InputActionType.Axis && mPlayer.Input.GetAxisDelta(action.id) != 0.0f)
                    {
                        mReplayData.AddInput(new InputData()
                        {
                            actionName = action.name,
                            eventType = InputActionEventType.AxisActiveOrChanged,
                            axis = mPlayer.Input.GetAxis(action.id)
                        });
                    }
                }
            }
            else if (mMode == ModeType.Reading)
            {
                SimulationEvent.Tick tickEvent = simEvent as SimulationEvent.Tick;

                if (mIndex < mReplayData.frameData.Count)
                {
                    FrameData frameData = mReplayData.frameData[mIndex];

                    // Records are consumed strictly in order. A record applies only on the tick
                    // whose frame count equals its own, and the index waits until then; for
                    // example, with records for frames 5 and 9, ticks 6 to 8 apply nothing.
                    if (frameData.frame == tickEvent.FrameCount)
                    {
                        foreach (InputData inputData in frameData.inputs)
                        {
                            switch (inputData.eventType)
                            {
                                case InputActionEventType.ButtonJustPressed:
                                    mCustomController.SetButtonValue(inputData.actionName, true);
                                    break;

                                case InputActionEventType.ButtonJustReleased:
                                    mCustomController.SetButtonValue(inputData.actionName, false);
                                    break;

                                case InputActionEventType.AxisActiveOrChanged:
                                    mCustomController.SetAxisValue(inputData.actionName, inputData.axis);
                                    break;
                            }
                        }

                        mIndex++;
                    }
                }
                else
                {
                    // After the last record, playback ends and later ticks do nothing.
                    mMode = ModeType.None;
                }
            }
        }
    }
}
