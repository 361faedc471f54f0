/*
 * Wraps a Box2D world for game objects measured in integer logic units, converting to world units
 * at 0.1 per unit and between an object's top-left corner and its body centre. Initialize must run
 * before any wall or object is registered, because it creates the zero-gravity world and makes
 * this class its contact listener. Registered objects are kept by id with their body and
 * half-extents, while walls are only tagged with user data -1. Deleted bodies are queued and
 * destroyed at the start of the next Update, just before the world steps. After each solved
 * contact between two registered objects, PostSolve raises PhysicsCollision with both ids.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Meerkat.Engine.Logic
{
	public class Physics : IDisposable, IContactListener
	{
		/// <summary>
		/// One logic unit is 0.1 world units, so a 40-unit-wide object is 4 world units wide.
		/// </summary>
		private const float Scale = 0.1f;
		
		private World m_world;
		/// <summary>
		/// Holds each body with its half-extents in world units, which are needed to shift between
		/// corner and centre positions.
		/// </summary>
		private Dictionary<int, PhysicsObject> m_physics_objects;
		/// <summary>
		/// DeleteObject only queues the body here, and Update destroys it before the next Step, so
		/// a deletion made from a collision handler never removes a body while the world is
		/// stepping.
		/// </summary>
		private List<Body> m_bodies_to_destroy;
		
		public Physics()
		{
			m_physics_objects = new Dictionary<int, PhysicsObject>();
			m_bodies_to_destroy = new List<Body>();
		}

		public bool Initialize()
		{
			m_physics_objects.Clear();
			// The second argument lets resting bodies sleep.
			m_world = new World(Vector2.Zero, true);
			// Without this, PostSolve is never called and PhysicsCollision never fires.
			m_world.ContactListener = this;
			m_bodies_to_destroy.Clear();
			return true;
		}

		public void RegisterWall(Rectangle rect)
		{
			// Example: Rectangle(0, 0, 100, 20) gives half-extents 5 and 1 and a body centred at
			// (5, 1).
			float half_width = ScaleFromLogic(rect.Width) / 2.0f;
			float half_height = ScaleFromLogic(rect.Height) / 2.0f;
			
			BodyDef def = new BodyDef();
			def.type = BodyType.Static;
			// Box2D places a body by its centre, but the rectangle gives its top-left corner, so
			// the position is shifted by the half-extents.
			def.position = ShiftFromLogic(new Vector2(ScaleFromLogic(rect.X), ScaleFromLogic(rect.Y)), half_width, half_height);
			
			PolygonShape shape = new PolygonShape();
			shape.SetAsBox(half_width, half_height);
			
			FixtureDef fixture = new FixtureDef();
			fixture.shape = shape;
			
			Body body = m_world.CreateBody(def);
			// -1 marks a wall, and PostSolve ignores any contact involving it; walls are not added
			// to the object dictionary.
			body.SetUserData(-1);
			body.CreateFixture(fixture);
		}

		public void DeleteObject(Object obj)
		{
			// Throws KeyNotFoundException if obj.Id was never registered; the body stays in the
			// world until the next Update.
			m_bodies_to_destroy.Add(m_physics_objects[obj.Id].Body);
			m_physics_objects.Remove(obj.Id);
		}


		/// <summary>
		/// Object ids must be unique, because Dictionary.Add throws on a duplicate key.
		/// </summary>
		public void RegisterObject(Object obj)
		{
			BodyDef def = new BodyDef();
			def.type = BodyType.Dynamic;
			Shape shape;
			FixtureDef fixture = new FixtureDef();

			switch(obj.Type)
			{
				case ObjectType.Ball:
					def.type = BodyType.Dynamic;
					shape = new CircleShape();
					((CircleShape)shape)._radius = ScaleFromLogic(obj.Dimensions.Width) / 2.0f;
					def.linearDamping = Constants.BallLinearDamping;
					fixture.restitution = Constants.BallRestitution;
					fixture.density = Constants.BallDensity;
					// A ball narrower than the standard ball size gets the tiny-ball density,
					// damping and restitution in place of the defaults.
					if(obj.Dimensions.Width < Constants.BallSize.X)
					{
						fixture.density = Constants.BallDensity * Constants.ItemTinyBallDensityMultiplier;
						def.linearDamping = Constants.ItemTinyBallDamping;
						fixture.restitution = Constants.BallRestitution * Constants.ItemTinyBallRestitutionMultiplier;
					}
					// Stone density replaces any density set above, including the tiny multiplier,
					// while tiny damping and restitution still apply.
					if(obj.Extra.ContainsKey("is_stone"))
						fixture.density = Constants.BallDensity * Constants.ItemStoneDensityMultiplier;
					break;

				case ObjectType.Item:
					fixture.restitution = Constants.ItemRestitution;
					def.type = BodyType.Dynamic;
					shape = new PolygonShape();
					((PolygonShape)shape).SetAsBox(ScaleFromLogic(obj.Dimensions.Width) / 2.0f, ScaleFromLogic(obj.Dimensions.Height) / 2.0f);
					fixture.density = Constants.ItemDensity;
					def.linearDamping = Constants.ItemLinearDamping;
					// Fixed rotation keeps the item's box axis-aligned.
					def.fixedRotation = true;
					break;

				case ObjectType.Player:
					def.type = BodyType.Dynamic;
					def.linearDamping = Constants.PlayerLinearDamping;
					fixture.restitution = Constants.PlayerRestitution;
					// A player wider than the standard player size gets the giant density
					// multiplier.
					if(obj.Dimensions.Width > Constants.PlayerSize.X)
						fixture.density = Constants.PlayerDensity * Constants.ItemGiantDensityMultiplier;
					else
						fixture.density = Constants.PlayerDensity;
					shape = new PolygonShape();
					((PolygonShape)shape).SetAsBox(ScaleFromLogic(obj.Dimensions.Width) / 2.0f,
						ScaleFromLogic(obj.Dimensions.Height) / 2.0f);
					def.fixedRotation = true;
					break;
				default:
					// Any other type gets an empty polygon, and no material values are set for it.
					shape = new PolygonShape();
					break;
			}
			
			fixture.shape = shape;
			
			// The same corner-to-centre shift as for walls; for a ball the radius is half the
			// width, so it is centred horizontally in its rectangle.
			def.position = ShiftFromLogic(new Vector2(ScaleFromLogic(obj.Dimensions.X), ScaleFromLogic(obj.Dimensions.Y)),
				ScaleFromLogic(obj.Dimensions.Width) / 2.0f, ScaleFromLogic(obj.Dimensions.Height) / 2.0f);

			Body body = m_world.CreateBody(def);
			body.CreateFixture(fixture);
			// PostSolve reads this id to report which objects touched.
			body.SetUserData(obj.Id);
			
			PhysicsObject physics_obj = new PhysicsObject();
			physics_obj.Body = body;
			physics_obj.HalfWidth = ScaleFromLogic(obj.Dimensions.Width) / 2.0f;
			physics_obj.HalfHeight = ScaleFromLogic(obj.Dimensions.Height) / 2.0f;
			
			m_physics_objects.Add(obj.Id, physics_obj);
		}

		public void Update(GameTime game_time)
		{
			foreach(Body body in m_bodies_to_destroy)
				m_world.DestroyBody(body);
			m_bodies_to_destroy.Clear();
			// Steps by the frame's elapsed seconds with 10 velocity iterations and 3 position
			// iterations.
			m_world.Step((float)game_time.ElapsedGameTime.TotalSeconds, 10, 3);
		}

		public Dictionary<int, Point> GetAllPositions()
		{
			// A new dictionary is built on each call, with positions in logic units taken from
			// GetPosition.
			Dictionary<int, Point> ret = new Dictionary<int, Point>();
			
			foreach(int id in m_physics_objects.Keys)
			{
				ret[id] = GetPosition(id);
			}
			
			return ret;
		}
		
		public Vector2 GetVelocity(int id)
		{
			Vector2 velocity = m_physics_objects[id].Body.GetLinearVelocity();
			// ScaleToLogic floors, so a velocity of 1.25 world units becomes 12 and one of -0.05
			// becomes -1.
			return new Vector2(ScaleToLogic(velocity.X), ScaleToLogic(velocity.Y));
		}

		public void SetVelocity(int id, Vector2 v)
		{
			// The casts to int drop fractions before scaling: 12.7 becomes 12, which is 1.2 world
			// units.
			m_physics_objects[id].Body.SetLinearVelocity(new Vector2(ScaleFromLogic((int)v.X), ScaleFromLogic((int)v.Y)));
		}

		public Point GetPosition(int id)
		{
			// The body position is its centre, and it is shifted back to the top-left corner
			// before scaling.
			Vector2 body_position = m_physics_objects[id].Body.GetPosition();
			Vector2 position = ShiftToLogic(body_position, m_physics_objects[id].HalfWidth,
				m_physics_objects[id].HalfHeight);
			
			// Half a logic unit is added before flooring, which rounds to the nearest unit: a
			// position set in whole units, which float error can leave just below it (11.4999 in
			// the world), reads back as set (115, not 114).
			return new Point(ScaleToLogic(position.X + Scale / 2), ScaleToLogic(position.Y + Scale / 2));
		}


		public void SetPosition(int id, Point position)
		{
			Vector2 scaled_position = new Vector2(ScaleFromLogic(position.X), ScaleFromLogic(position.Y));
			// The angle is reset to 0 along with the position.
			m_physics_objects[id].Body.SetTransform(
				ShiftFromLogic(scaled_position, m_physics_objects[id].HalfWidth, m_physics_objects[id].HalfHeight),
				0.0f);
		}
		
		public void SetActive(int id, bool active)
		{
			// An inactive body takes no part in the simulation or in collisions until it is
			// reactivated.
			m_physics_objects[id].Body.SetActive(active);
		}

		private Vector2 ShiftFromLogic(Vector2 src, float half_width, float half_height)
		{
			return new Vector2 {
				X = src.X + half_width,
				Y = src.Y + half_height
			};
		}
		
		private Vector2 ShiftToLogic(Vector2 src, float half_width, float half_height)
		{
			return new Vector2 {
				X = src.X - half_width,
				Y = src.Y - half_height
			};
		}
		
		private float ScaleFromLogic(int x)
		{
			return x * Scale;
		}
		
		/// <summary>
		/// Math.Floor rounds negative values down, so -0.05 becomes -1 rather than 0.
		/// </summary>
		private int ScaleToLogic(float x)
		{
			return (int)Math.Floor(x / Scale);
		}

		public void ApplyImpulse(int id, Vector2 impulse)
		{
			Body body = m_physics_objects[id].Body;
			// The impulse is multiplied by mass, so the argument works as a change of velocity in
			// world units per second: a body of mass 2 given (1, 0) receives (2, 0) and speeds up
			// by 1 whatever its density.
			body.ApplyLinearImpulse(body.GetMass() * impulse, body.GetWorldCenter());
		}
		
		public void Dispose()
		{
		}
		
		/// <summary>
		/// Raised from PostSolve for contacts between two registered objects.
		/// </summary>
		public event PhysicsCollisionHandler PhysicsCollision;
		
		public void BeginContact(Contact contact)
		{
			
		}
		
		public void EndContact(Contact contact)
		{
			
		}
		
		public void PreSolve(Contact contact, ref Manifold oldManifold)
		{
			
		}
		
		public void PostSolve(Contact contact, ref ContactImpulse impulse)
		{
			PhysicsCollisionArgs args = new PhysicsCollisionArgs();
			// User data holds the object id, or -1 for a wall, and is unboxed to int here.
			args.first_id = (int)contact.GetFixtureA().GetBody().GetUserData();
			args.second_id = (int)contact.GetFixtureB().GetBody().GetUserData();
			
			// Box2D calls PostSolve on every step while two bodies stay in solid contact, so one
			// lasting touch can raise the event many times.
			if(args.first_id != -1 && args.second_id != -1)
				PhysicsCollision(this, args);
		}
	}
}
