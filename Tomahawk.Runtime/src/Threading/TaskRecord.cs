/*
 * Callbacks: one reports a finished task's integer id, the other runs threaded work on an object
 * input.
 */
using System;

namespace Tomahawk.Runtime.Threading
{
    public delegate void TaskFinishedDelegate(Int32 taskId);
    public delegate void ThreadTaskDelegate(object input);
}
