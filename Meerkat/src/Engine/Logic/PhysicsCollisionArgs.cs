/*
 * Carries the ids of the two bodies that touched, as filled in by Physics.PostSolve.
 */
using System;
using Box2D.XNA;

namespace Meerkat.Engine.Logic
{
	public class PhysicsCollisionArgs : EventArgs
	{
		public int first_id;
		public int second_id;

		public PhysicsCollisionArgs ()
		{
		}
	}
}
