// Stand-in for AndroidX.Work: a Worker enqueued with WorkManager runs its DoWork once on a background thread.
using System;
using System.Threading;
using Android.Content;
using Java.Util;

namespace AndroidX.Work
{
    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(UUID id)
        {
            Id = id;
        }

        public UUID Id { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        /// <summary>
        /// workerParams is dropped here, so a worker has no Id or input data, unlike AndroidX,
        /// where ListenableWorker exposes them.
        /// </summary>
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
        }

        public Context ApplicationContext { get; }

        public abstract class Result : Java.Lang.Object
        {
            public static Result InvokeSuccess() => new Success();
            public static Result InvokeFailure() => new Failure();

            public sealed class Success : Result { }
            public sealed class Failure : Result { }
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal WorkRequest(Type workerClass)
        {
            WorkerClass = workerClass;
        }

        public UUID Id { get; } = UUID.FromString(Guid.NewGuid().ToString());

        internal Type WorkerClass { get; }
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        private OneTimeWorkRequest(Type workerClass) : base(workerClass)
        {
        }

        public static OneTimeWorkRequest From(Type workerClass) => new OneTimeWorkRequest(workerClass);

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Type workerClass;

            public Builder(Type workerClass)
            {
                this.workerClass = workerClass;
            }

            public static Builder From<TWorker>() where TWorker : ListenableWorker => new Builder(typeof(TWorker));

            public OneTimeWorkRequest Build() => new OneTimeWorkRequest(workerClass);
        }
    }

    public interface IOperation
    {
    }

    public class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager instance = new WorkManager();

        private WorkManager()
        {
        }

        public static WorkManager GetInstance(Context context) => instance;

        /// <summary>Runs the request's worker once on a background thread; a worker that throws has failed.</summary>
        public IOperation Enqueue(WorkRequest request)
        {
            // The work starts at once on a new thread, with no constraints, persistence or retry,
            // and the Result from DoWork is thrown away. AndroidX schedules the work and records
            // that Result.
            new Thread(() =>
            {
                try
                {
                    var worker = (Worker)Activator.CreateInstance(request.WorkerClass, Android.App.Application.Context, new WorkerParameters(request.Id));
                    worker.DoWork();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("WorkManager: worker " + request.WorkerClass.Name + " failed: " + e);
                }
            }) { IsBackground = true, Name = "WorkManager" }.Start();
            return new Operation();
        }

        /// <summary>
        /// Empty here, whereas the AndroidX Operation exposes its state and result.
        /// </summary>
        private sealed class Operation : Java.Lang.Object, IOperation
        {
        }
    }
}
