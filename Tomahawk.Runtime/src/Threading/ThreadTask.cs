/*
 * Value type holding a task delegate, an optional completion delegate, an integer id and an input
 * object, exposed through read-only properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tomahawk.Runtime.Threading
{
	public struct ThreadTask
	{
		public ThreadTaskDelegate Task
		{
			get { return task; }
		}
		public TaskFinishedDelegate TaskFinished
		{
			get { return taskFinished; }
		}
		public int TaskId
		{
			get { return taskId; }
		}
		public object TaskInput
		{
			get { return taskInput; }
		}
		ThreadTaskDelegate task;
		TaskFinishedDelegate taskFinished;
		int taskId;
		object taskInput;
		
		public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished, int taskId, object taskInput)
		{
			this.task = task;
			this.taskFinished = taskFinished;
			this.taskId = taskId;
			this.taskInput = taskInput;
		}

		/// <summary>
		/// The shorter constructors set taskId to -1 and taskInput to null, and the one-argument
		/// form also leaves TaskFinished null; a default-constructed ThreadTask has null delegates
		/// and TaskId 0 instead.
		/// </summary>
		public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished)
			: this(task, taskFinished, -1, null)
		{
		}

		public ThreadTask(ThreadTaskDelegate task)
			: this(task, null, -1, null)
		{
		}
	}
}
