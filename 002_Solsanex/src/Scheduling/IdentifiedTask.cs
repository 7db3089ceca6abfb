namespace Scheduling
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    //
    // Summary:
    //     Represents an asynchronous operation.
    internal class IdentifiedTask : Task
    {
        // Summary:
        //     The ID assigned to this
        //     System.Threading.Tasks.Task
        //     instance by its creator.
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly int _taskId;

        // Summary:
        //     Gets the ID assigned to this
        //     System.Threading.Tasks.Task
        //     instance by its creator.
        public int TaskId
        {
            // TaskId is independent of the base Task.Id, which the runtime assigns; this value is
            // whatever the creator passed in and may repeat across tasks or be zero or negative.
            get { return _taskId; }
        }

        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action action) : base(action) 
        {
            // The id is set only after the base constructor returns, so if base(action) throws on
            // a null action, no IdentifiedTask exists to carry the id.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   cancellationToken:
        //     The
        //     System.Threading.CancellationToken
        //     that the new task will observe.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ObjectDisposedException:
        //     The provided System.Threading.CancellationToken instance has already been disposed.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action action, CancellationToken cancellationToken) : base(action, cancellationToken) 
        {
            // The base constructor checks the token before this runs; a disposed token source
            // makes construction fail before the id is stored.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   cancellationToken:
        //     The
        //     System.Threading.CancellationToken
        //     that the new task will observe.
        //
        //   creationOptions:
        //     The
        //     System.Threading.Tasks.TaskCreationOptions
        //     used to customize the task's behavior.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The
        //     creationOptions
        //     argument specifies an invalid value for System.Threading.Tasks.TaskCreationOptions.
        //
        //   T:System.ObjectDisposedException:
        //     The provided System.Threading.CancellationToken instance has already been disposed.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions) : base(action, cancellationToken, creationOptions) 
        {
            // Invalid creationOptions are rejected by the base constructor, so the id is never
            // assigned for such a call.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   creationOptions:
        //     The
        //     System.Threading.Tasks.TaskCreationOptions
        //     used to customize the task's behavior.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The
        //     creationOptions
        //     argument specifies an invalid value for System.Threading.Tasks.TaskCreationOptions.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action action, TaskCreationOptions creationOptions) : base(action, creationOptions) 
        {
            // Like every overload here, this creates the task unstarted; the caller must start it
            // or hand it to a scheduler, or it never runs.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action and state.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   state:
        //     An object representing data to be used by the action.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action<object> action, object state) : base(action, state)
        {
            // The state object is passed through to the base task as given, and the action
            // receives it when the task runs; the id stays separate from it.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action and state.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   state:
        //     An object representing data to be used by the action.
        //
        //   cancellationToken:
        //     The
        //     System.Threading.CancellationToken
        //     to be assigned to the new task.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ObjectDisposedException:
        //     The provided System.Threading.CancellationToken instance has already been disposed.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action<object> action, object state, CancellationToken cancellationToken) : base(action, state, cancellationToken) 
        {
            // As in the other overloads, _taskId is readonly, so the id given here holds for the
            // task's whole lifetime and cannot be changed after construction.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action and state.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   state:
        //     An object representing data to be used by the action.
        //
        //   cancellationToken:
        //     The
        //     System.Threading.CancellationToken
        //     that the new task will observe.
        //
        //   creationOptions:
        //     The
        //     System.Threading.Tasks.TaskCreationOptions
        //     used to customize the task's behavior.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The
        //     creationOptions
        //     argument specifies an invalid value for System.Threading.Tasks.TaskCreationOptions.
        //
        //   T:System.ObjectDisposedException:
        //     The provided System.Threading.CancellationToken instance has already been disposed.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action<object> action, object state, CancellationToken cancellationToken, TaskCreationOptions creationOptions) : base(action, state, cancellationToken, creationOptions) 
        {
            // This overload forwards every option to the base constructor, so any argument failure
            // surfaces there before the id is assigned.
            _taskId = id;
        }
        //
        // Summary:
        //     Initializes a new
        //     System.Threading.Tasks.Task
        //     with the specified action and state.
        //
        // Parameters:
        //   action:
        //     The action delegate to execute asynchronously.
        //
        //   state:
        //     An object representing data to be used by the action.
        //
        //   creationOptions:
        //     The
        //     System.Threading.Tasks.TaskCreationOptions
        //     used to customize the task's behavior.
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     The
        //     action
        //     argument is null.
        //
        //   T:System.ArgumentOutOfRangeException:
        //     The
        //     creationOptions
        //     argument specifies an invalid value for System.Threading.Tasks.TaskCreationOptions.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentifiedTask(int id, Action<object> action, object state, TaskCreationOptions creationOptions) : base(action, state, creationOptions) 
        {
            // NoInlining on each constructor keeps it out of the caller's body as its own stack
            // frame; any new overload should follow the same pattern of forwarding to base and
            // then storing the id.
            _taskId = id;
        }
    }
}
