// Replaces Box2D.XNA, the XNA port of Box2D: bodies, fixtures and shapes. Bodies never rotate, so
// boxes stay axis-aligned.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType
    {
        Static,
        Dynamic
    }

    public class BodyDef
    {
        public BodyType type;
        public Vector2 position;
        public float linearDamping;
        public bool fixedRotation;
    }

    public abstract class Shape
    {
        public float _radius;

        internal abstract float Area { get; }
    }

    public class CircleShape : Shape
    {
        internal override float Area { get { return (float)Math.PI * _radius * _radius; } }
    }

    public class PolygonShape : Shape
    {
        internal Vector2 m_half_size;

        public void SetAsBox(float half_width, float half_height)
        {
            m_half_size = new Vector2(half_width, half_height);
        }

        internal override float Area { get { return 4 * m_half_size.X * m_half_size.Y; } }
    }

    public class FixtureDef
    {
        public Shape shape;
        public float restitution;
        public float density;
    }

    public class Fixture
    {
        internal Body m_body;
        internal Shape m_shape;
        internal float m_restitution;

        public Body GetBody()
        {
            return m_body;
        }
    }

    public class Body
    {
        internal BodyType m_type;
        internal Vector2 m_position;
        internal Vector2 m_velocity;
        internal float m_linear_damping;
        internal float m_mass;
        internal float m_inverse_mass;
        internal bool m_active = true;
        internal Fixture m_fixture;
        private object m_user_data;

        internal Body(BodyDef def)
        {
            m_type = def.type;
            m_position = def.position;
            m_linear_damping = def.linearDamping;
        }

        /// <summary>
        /// A dynamic body's mass is its fixture's density times the shape's area; a static body has
        /// none and never moves.
        /// </summary>
        public Fixture CreateFixture(FixtureDef def)
        {
            // Each call replaces the body's one fixture and resets its mass. Box2D adds the
            // fixture to the body's list and sums the masses of all its fixtures.
            m_fixture = new Fixture { m_body = this, m_shape = def.shape, m_restitution = def.restitution };
            if (m_type == BodyType.Dynamic)
            {
                // A fixture with zero density leaves a dynamic body with zero mass and zero
                // inverse mass here, so a static body never stops it. Box2D instead gives such a
                // body a mass of 1.
                m_mass = def.density * def.shape.Area;
                m_inverse_mass = m_mass > 0 ? 1 / m_mass : 0;
            }
            return m_fixture;
        }

        public void SetUserData(object data) { m_user_data = data; }
        public object GetUserData() { return m_user_data; }
        public Vector2 GetPosition() { return m_position; }
        public Vector2 GetWorldCenter() { return m_position; }
        public Vector2 GetLinearVelocity() { return m_velocity; }
        public float GetMass() { return m_mass; }

        public void SetLinearVelocity(Vector2 velocity)
        {
            if (m_type == BodyType.Dynamic)
                m_velocity = velocity;
        }

        public void SetTransform(Vector2 position, float angle)
        {
            m_position = position;
        }

        /// <summary>
        /// An inactive body neither moves nor collides.
        /// </summary>
        public void SetActive(bool active)
        {
            m_active = active;
        }

        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            m_velocity += impulse * m_inverse_mass;
        }
    }
}
