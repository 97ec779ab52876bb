// Plain stand-in for Unity's UnityEngine.AI.NavMeshAgent: not the engine. The nav mesh is the top of
// the static colliders, where an agent is placed when it is switched on; an agent walks straight
// toward its destination on the horizontal plane, or moves by a velocity that code assigned for
// that frame.
using System;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        private float m_Speed = 3.5f;
        private float m_StoppingDistance;

        [NonSerialized]
        private Vector3 m_Destination;

        [NonSerialized]
        private bool m_HasPath;

        [NonSerialized]
        private Vector3 m_Velocity;

        /// <summary>
        /// Set when code assigns velocity (ignored while the agent is off); that velocity moves
        /// the agent at the next step.
        /// </summary>
        [NonSerialized]
        private bool m_VelocitySet;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float stoppingDistance
        {
            get { return m_StoppingDistance; }
            set { m_StoppingDistance = value; }
        }

        /// <summary>
        /// Setting it gives a running agent a path there; an agent that is off ignores it.
        /// </summary>
        public Vector3 destination
        {
            get { return m_Destination; }
            set
            {
                if (!running)
                    return;
                m_Destination = value;
                m_HasPath = true;
            }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                if (!running)
                    return;
                m_Velocity = value;
                m_VelocitySet = true;
            }
        }

        /// <summary>
        /// An agent that is switched on is placed on the nav mesh under it.
        /// </summary>
        internal override void EngineEnable()
        {
            base.EngineEnable();
            if (Physics.NavMeshBelow(transform.position, out Vector3 onMesh))
                transform.position = onMesh;
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            m_HasPath = false;
            m_VelocitySet = false;
            m_Velocity = Vector3.zero;
        }

        /// <summary>
        /// Moves every running agent for one frame.
        /// </summary>
        internal static void StepAll(float deltaTime)
        {
            foreach (NavMeshAgent agent in Host.Running<NavMeshAgent>())
            {
                if (agent.running)
                    agent.Step(deltaTime);
            }
        }

        private void Step(float deltaTime)
        {
            if (m_VelocitySet)
            {
                m_VelocitySet = false;
                transform.position += m_Velocity * deltaTime;
                return;
            }
            m_Velocity = Vector3.zero;
            if (!m_HasPath || deltaTime <= 0)
                return;
            Vector3 position = transform.position;
            Vector3 offset = m_Destination - position;
            offset.y = 0;
            float distance = offset.magnitude;
            if (distance <= m_StoppingDistance)
                return;
            float move = Mathf.Min(m_Speed * deltaTime, distance - m_StoppingDistance);
            Vector3 motion = offset / distance * move;
            transform.position = position + motion;
            m_Velocity = motion / deltaTime;
        }
    }
}
