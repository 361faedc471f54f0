// Replaces Box2D.XNA, the XNA port of Box2D: the world steps bodies, collides them and reports
// the contacts.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public struct Manifold
    {
    }

    public struct ContactImpulse
    {
    }

    public interface IContactListener
    {
        void BeginContact(Contact contact);
        void EndContact(Contact contact);
        void PreSolve(Contact contact, ref Manifold oldManifold);
        void PostSolve(Contact contact, ref ContactImpulse impulse);
    }

    public class Contact
    {
        private Fixture m_fixture_a;
        private Fixture m_fixture_b;

        internal Contact(Fixture fixture_a, Fixture fixture_b)
        {
            m_fixture_a = fixture_a;
            m_fixture_b = fixture_b;
        }

        public Fixture GetFixtureA() { return m_fixture_a; }
        public Fixture GetFixtureB() { return m_fixture_b; }
    }

    public class World
    {
        /// <summary>
        /// The farthest a body moves in one sub-step, well under the thinnest wall and any radius,
        /// so that nothing passes through a wall.
        /// </summary>
        private const float MaxTravel = 0.25f;
        /// <summary>
        /// Below this closing speed a contact does not bounce, as in Box2D.
        /// </summary>
        private const float VelocityThreshold = 1f;

        private Vector2 m_gravity;
        private List<Body> m_bodies = new List<Body>();
        private Dictionary<(Body, Body), Contact> m_contacts = new Dictionary<(Body, Body), Contact>();

        /// <summary>
        /// do_sleep is ignored, so bodies never sleep here. Box2D lets resting bodies sleep when it
        /// is true.
        /// </summary>
        public World(Vector2 gravity, bool do_sleep)
        {
            m_gravity = gravity;
        }

        public IContactListener ContactListener { get; set; }

        public Body CreateBody(BodyDef def)
        {
            Body body = new Body(def);
            m_bodies.Add(body);
            return body;
        }

        public void DestroyBody(Body body)
        {
            m_bodies.Remove(body);
        }

        /// <summary>
        /// Damps the velocities, then moves and collides the bodies in sub-steps; each pair that
        /// touched during the step is reported to PostSolve once.
        /// </summary>
        public void Step(float dt, int velocity_iterations, int position_iterations)
        {
            // velocity_iterations and position_iterations are ignored. Box2D runs that many solver
            // passes in each step.
            float fastest = 0;
            foreach (Body body in m_bodies)
            {
                if (body.m_type == BodyType.Dynamic && body.m_active)
                {
                    body.m_velocity += m_gravity * dt;
                    body.m_velocity *= 1f / (1f + dt * body.m_linear_damping);
                    fastest = Math.Max(fastest, body.m_velocity.Length() * dt);
                }
            }

            int sub_steps = Math.Max(1, (int)Math.Ceiling(fastest / MaxTravel));
            float h = dt / sub_steps;
            Dictionary<(Body, Body), Contact> touching = new Dictionary<(Body, Body), Contact>();
            for (int step = 0; step < sub_steps; ++step)
            {
                foreach (Body body in m_bodies)
                {
                    if (body.m_type == BodyType.Dynamic && body.m_active)
                        body.m_position += body.m_velocity * h;
                }
                for (int i = 0; i < m_bodies.Count; ++i)
                {
                    for (int j = i + 1; j < m_bodies.Count; ++j)
                        Collide(m_bodies[i], m_bodies[j], touching);
                }
            }

            foreach ((Body, Body) pair in m_contacts.Keys)
            {
                if (!touching.ContainsKey(pair) && m_bodies.Contains(pair.Item1) && m_bodies.Contains(pair.Item2))
                    ContactListener.EndContact(m_contacts[pair]);
            }
            m_contacts = touching;
            foreach (Contact contact in new List<Contact>(touching.Values))
            {
                ContactImpulse impulse = new ContactImpulse();
                // PostSolve gets one empty ContactImpulse per touching pair, after all of the
                // step's movement. Box2D calls it after solving each contact and passes the normal
                // and tangent impulses it applied.
                ContactListener.PostSolve(contact, ref impulse);
            }
        }

        private void Collide(Body a, Body b, Dictionary<(Body, Body), Contact> touching)
        {
            float inverse_mass_sum = a.m_inverse_mass + b.m_inverse_mass;
            Vector2 normal;
            float depth;
            if (!a.m_active || !b.m_active || inverse_mass_sum == 0 || !Overlap(a, b, out normal, out depth))
                return;

            if (!touching.ContainsKey((a, b)))
            {
                Contact contact;
                if (!m_contacts.TryGetValue((a, b), out contact))
                {
                    contact = new Contact(a.m_fixture, b.m_fixture);
                    ContactListener.BeginContact(contact);
                }
                Manifold manifold = new Manifold();
                // PreSolve runs once per pair per step with an empty manifold, and the Contact
                // here offers no way to disable it. Box2D passes the previous manifold and lets
                // the listener disable the contact for the step.
                ContactListener.PreSolve(contact, ref manifold);
                touching[(a, b)] = contact;
            }

            // The pair is pushed apart, each body by its share of the inverse mass.
            Vector2 correction = normal * (depth / inverse_mass_sum);
            a.m_position -= correction * a.m_inverse_mass;
            b.m_position += correction * b.m_inverse_mass;

            // Their velocities along the normal are exchanged by one impulse.
            Vector2 relative = b.m_velocity - a.m_velocity;
            float closing = relative.X * normal.X + relative.Y * normal.Y;
            if (closing < 0)
            {
                float restitution = -closing < VelocityThreshold ? 0 :
                    Math.Max(a.m_fixture.m_restitution, b.m_fixture.m_restitution);
                Vector2 impulse = normal * (-(1 + restitution) * closing / inverse_mass_sum);
                a.m_velocity -= impulse * a.m_inverse_mass;
                b.m_velocity += impulse * b.m_inverse_mass;
            }
        }

        /// <summary>
        /// Whether the shapes overlap; the normal points from a to b.
        /// </summary>
        private static bool Overlap(Body a, Body b, out Vector2 normal, out float depth)
        {
            Shape shape_a = a.m_fixture.m_shape;
            Shape shape_b = b.m_fixture.m_shape;
            Vector2 offset = b.m_position - a.m_position;

            if (shape_a is CircleShape && shape_b is CircleShape)
            {
                float distance = offset.Length();
                normal = distance > 0 ? offset / distance : new Vector2(1, 0);
                depth = shape_a._radius + shape_b._radius - distance;
                return depth > 0;
            }
            if (shape_a is CircleShape)
            {
                bool overlap = Overlap(b, a, out normal, out depth);
                normal = -normal;
                return overlap;
            }

            Vector2 half = ((PolygonShape)shape_a).m_half_size;
            if (shape_b is CircleShape)
            {
                Vector2 closest = new Vector2(Math.Clamp(offset.X, -half.X, half.X), Math.Clamp(offset.Y, -half.Y, half.Y));
                Vector2 outside = offset - closest;
                float distance = outside.Length();
                if (distance > 0)
                {
                    normal = outside / distance;
                    depth = shape_b._radius - distance;
                    return depth > 0;
                }
                // The centre is inside the box: out along the shallower axis.
                return AxisOverlap(offset, half, out normal, out depth, shape_b._radius);
            }

            return AxisOverlap(offset, half + ((PolygonShape)shape_b).m_half_size, out normal, out depth, 0);
        }

        private static bool AxisOverlap(Vector2 offset, Vector2 reach, out Vector2 normal, out float depth, float extra)
        {
            float depth_x = reach.X - Math.Abs(offset.X);
            float depth_y = reach.Y - Math.Abs(offset.Y);
            if (depth_x < depth_y)
            {
                normal = new Vector2(offset.X < 0 ? -1 : 1, 0);
                depth = depth_x + extra;
            }
            else
            {
                normal = new Vector2(0, offset.Y < 0 ? -1 : 1);
                depth = depth_y + extra;
            }
            return depth_x > 0 && depth_y > 0;
        }
    }
}
