namespace Meerkat.Util
{
    /// <summary>
    /// Represents a generic process that runs in the processmanager
    /// </summary>
    public abstract class Process
    {
        /// <summary>
        /// Set by the manager that runs the process. It is null until then.
        /// </summary>
        private ProcessManager m_proc_manager = null;

        /// <summary>
        /// The method called at each tick by the process manager
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// The process manager who runs the process
        /// </summary>
        public ProcessManager ProcessManager
        {
            get { return m_proc_manager; }
            set { m_proc_manager = value; }
        }
    }
}
