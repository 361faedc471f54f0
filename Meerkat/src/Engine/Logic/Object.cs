using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Logic
{
    /// <summary>
    /// Represents an object of any type.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// -1 marks an object that has not yet been given an id.
        /// </summary>
        private int m_id = -1;
        protected Rectangle m_dimensions;

        /// <summary>
        /// The ID of the object.
        /// </summary>
        public int Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// The dimensions and location of the object.
        /// </summary>
        public Rectangle Dimensions
        {
            get
            {
                // Rectangle is a value type, so callers get a copy; changing it requires assigning
                // the whole value back, as the item classes do.
                return m_dimensions;
            }
            set
            {
                m_dimensions = value;
            }
        }

        /// <summary>
        /// Stores any extra information about the object.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, object> m_extra;

        /// <summary>
        /// Stores any extra information about the object.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Extra
        {
            get
            {
                // Items use this to pass per-object flags such as "max_velocity" and "is_stone" to
                // other code.
                return m_extra;
            }
        }

        /// <summary>
        /// Identifies the type of object.
        /// </summary>
        protected ObjectType m_type;

        /// <summary>
        /// Identifies the type of object.
        /// </summary>
        public ObjectType Type
        {
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Constructs a new object of a specified type.
        /// </summary>
        /// <param name="type">The type of object to create.</param>
        public Object(ObjectType type)
        {
            m_extra = new System.Collections.Generic.Dictionary<string, object>();

            m_type = type;
        }
    }
}
