using System.Collections.Generic;

namespace Meerkat.Util
{
	/// <summary>
	/// Runs processes in insertion order; removal is deferred until the next Update so a process
	/// can remove itself or another while the list is being iterated, and a process added then
	/// first runs on the next Update.
	/// </summary>
	public class ProcessManager
	{
		private LinkedList<Process> m_processes;
		
		private Queue<Process> m_processes_to_remove;
		
		public ProcessManager()
		{
			m_processes = new LinkedList<Process>();
			m_processes_to_remove = new Queue<Process>();
		}
		
		public void Add(Process p)
		{
			m_processes.AddLast(p);
			p.ProcessManager = this;
		}
		
		private void ReallyRemove(Process p)
		{
			LinkedListNode<Process> node = m_processes.Find(p);
			if(node != null)
				m_processes.Remove(node);
		}
		
		public void Remove(Process p)
		{
			m_processes_to_remove.Enqueue(p);
		}
		
		public void RemoveFirst()
		{
			// Throws on an empty list, because First is null.
			Remove(GetFirst());
		}
		
		public void AddFirst(Process p)
		{
			m_processes.AddFirst(p);
			p.ProcessManager = this;
		}
		
		public Process GetFirst()
		{
			// A process queued for removal is still returned until the next Update.
			return m_processes.First.Value;
		}
		
		public void Clear()
		{
			// Pending removals stay queued; they find nothing to remove and are dropped.
			m_processes.Clear();
		}
		
		public void Update()
		{
			foreach(Process p in m_processes_to_remove)
			{
				ReallyRemove(p);
			}
			m_processes_to_remove.Clear();
			
			foreach(Process p in new List<Process>(m_processes))
			{
				p.Update();
			}
		}
	}
}
