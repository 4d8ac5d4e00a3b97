/*
 * Runs external behavior trees on demand. Each run gets its own child GameObject with an
 * ExtendedBehaviorTree that the runner ticks itself. Initialize creates the tracking lists and
 * starts every configured tree, so it must precede Run and Process. Run ticks the new tree once,
 * right away. Process ticks all live trees once per call, then destroys those whose OnBehaviorEnd
 * fired, so a finished tree is cleaned up on the next Process.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class ExternalBehaviorRunner : MonoBehaviour
    {
        [SerializeField]
        private List<ExtendedExternalBehaviorTree> m_trees;

        private List<BehaviorTree> mBehaviorTrees;
        private List<BehaviorTree> mCompletedBehaviorTrees;

        public void Initialize()
        {
            mBehaviorTrees         = new List<BehaviorTree>();
            mCompletedBehaviorTrees = new List<BehaviorTree>();

            foreach (var tree in m_trees)
                Run(tree, null, null);
        }

        public void Process()
        {
            // Ticks a snapshot of the list. Trees started or finished during a Tick then don't
            // change the collection being iterated.
            mBehaviorTrees.CopyTo(sBehaviorTrees);
            foreach (var behaviorTree in sBehaviorTrees)
                BehaviorManager.instance.Tick(behaviorTree);

            sBehaviorTrees.Clear();

            // Removal is deferred to this point so that no tree is destroyed while the loop above
            // is still ticking.
            foreach (var behaviorTree in mCompletedBehaviorTrees)
            {
                mBehaviorTrees.Remove(behaviorTree);
                Destroy(behaviorTree.gameObject);
            }

            mCompletedBehaviorTrees.Clear();
        }

        public void Shutdown() { }

        /// <summary>
        /// Auto start and restart are switched off, so the tree advances only through the runner's
        /// Tick calls. self may be null, which skips Setup and leaves Self, Owner, Root and Link
        /// unset.
        /// </summary>
        public TaskStatus Run(ExtendedExternalBehaviorTree behavior, Entity self, Entity target)
        {
            var behaviorGameObject = new GameObject("ExternalBehavior", typeof(ExtendedBehaviorTree));
            behaviorGameObject.transform.SetParent(transform);

            var behaviorTree = behaviorGameObject.GetComponent<ExtendedBehaviorTree>();
            behaviorTree.BehaviorName       = behavior.BehaviorSource.behaviorName;
            behaviorTree.StartWhenEnabled   = false;
            behaviorTree.RestartWhenComplete = false;
            behaviorTree.ResetValuesOnRestart = false;
            behaviorTree.ExternalBehavior    = behavior;

            mBehaviorTrees.Add(behaviorTree);

            behaviorTree.Initialize();
            if (self != null)
                behaviorTree.Setup(self);
            behaviorTree.SetVariableValue("Target", target);
            behaviorTree.EnableBehavior();

            // Subscribed before the first Tick, so a tree that ends on that immediate tick is
            // still queued for removal.
            behaviorTree.OnBehaviorEnd += a => mCompletedBehaviorTrees.Add(behaviorTree);

            BehaviorManager.instance.Tick(behaviorTree);

            // Any status other than Failure, including a tree still running, is reported as
            // Success.
            return behaviorTree.ExecutionStatus == TaskStatus.Failure ? TaskStatus.Failure : TaskStatus.Success;
        }

        private static List<BehaviorTree> sBehaviorTrees = new List<BehaviorTree>();
    }
}
