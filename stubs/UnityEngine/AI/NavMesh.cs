// Stand-in for the game engine's navigation: there is no navigation mesh, so a NavMeshAgent walks
// straight at its destination, speed * deltaTime each frame (before the scripts' Update), while its
// object is active and it is enabled and not stopped, and halts stoppingDistance short of it. As in
// the engine, the path is not there at once: it is pending through the next frame's scripts.
// NavMeshObstacle is a plain component (obstacles do not bend the agents' way here).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;

        bool hasPath;
        int pathFoundFrame;
        Vector3 target;

        static NavMeshAgent()
        {
            EngineLoop.BeforeUpdate += StepAll;
        }

        /// <summary>Where the agent is going (its own position while it has no destination).</summary>
        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { SetDestination(value); }
        }

        /// <summary>The straight distance left to the destination; 0 without one or while its path is pending.</summary>
        public float remainingDistance
        {
            get { return hasPath && !pathPending ? Vector3.Distance(transform.position, target) : 0f; }
        }

        public bool pathPending
        {
            get { return Time.frameCount < pathFoundFrame; }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            pathFoundFrame = Time.frameCount + 2;
            return true;
        }

        static void StepAll()
        {
            var agents = new List<NavMeshAgent>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.activeInHierarchy) agents.AddRange(go.GetComponents<NavMeshAgent>());
            }
            foreach (NavMeshAgent agent in agents)
            {
                if (agent.isActiveAndEnabled) agent.Step(Time.deltaTime);
            }
        }

        void Step(float dt)
        {
            if (!hasPath || pathPending || isStopped) return;
            Vector3 position = transform.position;
            float left = Vector3.Distance(position, target) - stoppingDistance;
            if (left <= 0f) return;
            Vector3 next = Vector3.MoveTowards(position, target, Mathf.Min(speed * dt, left));
            Vector3 heading = next - position;
            heading.y = 0f;
            if (heading.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.LookRotation(heading);
            transform.position = next;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
