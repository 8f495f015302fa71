/*
 * Steering for an enemy that moves across a node graph, either wandering or keeping away from
 * players. Each UpdateStates caps speed, then does one of two things. While a finished path
 * remains, it follows the path node by node with a force that also cancels gravity. Otherwise it
 * picks a destination and plans a new path. graph is fetched from the "AI" EnemyAIManager on the
 * first update.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.AI;

namespace Throng
{
	public class EnemyNecro : Enemy
	{
		
        GraphAI graph;
		
		PathAI path;
		
		public override void Initialize()
		{
			base.Initialize();
			
			path = new PathAI();
		}
		
		float avoidPlayerRadius = 10f;
		float frightLevel = 0.3f; 
		float moveForce = 80f;
		float nodeReachedDist = 1;
		float nodeLookaheadDist = 1;
		float maxSpeed = 3;
		float maxTurnRate = 40;
		
		Vector2 currentTarget;
		Vector2 nextTarget;
		
		/// <summary>
		/// Index into path.PathNodes of the node being approached. It is -1 until the first path is
		/// planned.
		/// </summary>
		int pathPosition = -1;
		
		/// <summary>
		/// Set once every node has been reached, which sends the next update back to choosing a
		/// destination.
		/// </summary>
		bool pathConsumed;
		
		float pathTime;
		
		Curve2D curve = new Curve2D();
		
		protected override void UpdateStates()
		{
			base.UpdateStates();
			
			if (graph == null)
            {
                graph = ParentScreen.Get<EnemyAIManager>("AI").Graph;
    		}
			
			// Clamps speed to maxSpeed while keeping direction. For example, speed 6 is scaled by
			// 3/6 = 0.5.
			float moveSpeed = this.bodyBody.LinearVelocity.Length();
			
			if (moveSpeed > maxSpeed)
				bodyBody.LinearVelocity = bodyBody.LinearVelocity *
					(maxSpeed / moveSpeed);
			
			
			if (path.IsComplete && !pathConsumed)
			{
				bool nextPathNode = false;
				
				Vector2 dir = currentTarget - bodyBody.Position;
				
				float dist = dir.Length();
				
				// Within nodeReachedDist the next node becomes the target. dir below still uses
				// the old target for this frame.
				nextPathNode = dist < nodeReachedDist;
				
				if (nextPathNode)
				{
					pathPosition++;
					
					if (pathPosition >= path.PathNodes.Count)
					{
						pathConsumed = true;
					}
					else
					{
						
						
						currentTarget = path.PathNodes[pathPosition].Node.Position.AsVec2();
					}
				}
				
				dir = dir / dist;
				
				// At rest there is no heading yet, so the body steers straight at the target.
				Vector2 velNorm = bodyBody.LinearVelocity == Vector2.Zero ? dir : Vector2.Normalize(bodyBody.LinearVelocity);
				
				float dotP = Vector2.Dot(dir, velNorm);
				
				Vector2 newDir;
				
				// A heading within about 25.8 degrees of the target (cosine above 0.9) steers
				// straight at it. Otherwise the heading blends toward it by maxTurnRate ×
				// TimeDelta; at 1/60 s that is about 0.67 of the difference.
				if (dotP > 0.9f)
				{
					newDir = dir;
				}
				else
				{
					Vector2 diff = dir - velNorm;
				
					newDir = velNorm + diff * maxTurnRate * Engine.Instance.TimeDelta;
				}
				
				// Subtracting gravity lets the body hover. newDir is not renormalised, so the push
				// can differ from moveForce.
				this.bodyBody.ApplyForce(-Screen.PhysicsSim2D.Gravity +
					newDir * moveForce);
				
			}
			else
			{
				Vector3 avoidVec = Vector3.Zero;
				
				bool nearPlayer = false;
				
				foreach (Player p in (ParentScreen as LevelScreen).Players)
				{
					Vector3 diff = this.Position - p.Position;
					
					float dist = diff.Length();
					
					if (dist < avoidPlayerRadius)
					{
						nearPlayer = true;
						// Each nearby player adds diff scaled so its length is avoidPlayerRadius -
						// dist. A player 4 away pushes with length 6.
						avoidVec += diff * (avoidPlayerRadius - dist) / dist;
					}
				}
				
				Vector3 target;
				
				if (nearPlayer)
				{
					target = Position + avoidVec * (1f + frightLevel);
				}
				else
				{
					Random r = new Random();
					
					// A random point within ±10 on each axis of the current position.
					target = Position + new Vector3(((float)r.NextDouble() - 0.5f) * 20f,
						((float)r.NextDouble() - 0.5f) * 20f, 0);
				}
				
				Node closestNode = graph.GetClosestNode(position);
				
				Node targetNode = graph.GetClosestNode(target);
				
				// A new path is planned only when start and target resolve to different nodes.
				// Otherwise the next update tries again.
				if (closestNode != targetNode)
				{
					path.Initialize(graph, closestNode, targetNode);
					// If the search is not complete after this call, the next update takes this
					// branch again and starts a fresh search.
					path.ContinueSearch();
					
					pathConsumed = false;
					
					pathPosition = 0;
					// The first target is set only from a completed, non-empty path.
					if (path.IsComplete && path.PathNodes.Count > 0)
					{
						currentTarget = path.PathNodes[0].Node.Position.AsVec2();
					}
				}
				
			}
		}
	}
}
