/*
 * A scene object that is one stop in a path, holding inspector-set links to the nodes before and
 * after it and drawing itself and its forward link in the editor.
 */
namespace Landetor {
    using UnityEngine;

    public class PathNode: MonoBehaviour
    {
        [SerializeField]
        private PathNode m_previous;

        [SerializeField]
        private PathNode m_next;

        /// <summary>
        /// Setting previous or next leaves the other node's link untouched, so both sides must be
        /// assigned to keep the chain consistent.
        /// </summary>
        public PathNode previous
        {
            get { return m_previous; }
            set { m_previous = value; }
        }

        public PathNode next
        {
            get { return m_next; }
            set { m_next = value; }
        }

        void OnDrawGizmos() {
            if (enabled) {
                Gizmos.color = Color.blue;
                // The matrix places the sphere at the node's pose and is reset so the line below
                // uses world positions.
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.DrawSphere(Vector3.zero, 0.3f);
                Gizmos.matrix = Matrix4x4.identity;

                if (m_next != null) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(transform.position, m_next.transform.position);
                }
            }
        }
    }
}
