// Stand-in for java.lang.Thread: a .NET background thread that runs the given IRunnable (or an override of Run).
namespace Java.Lang
{
    public class Thread : Object, IRunnable
    {
        private readonly IRunnable _target;
        private readonly string _name;

        public Thread(IRunnable runnable)
        {
            _target = runnable;
        }

        public Thread(string threadName)
        {
            _name = threadName;
        }

        public virtual void Run()
        {
            _target?.Run();
        }

        public virtual void Start()
        {
            new System.Threading.Thread(Run) { IsBackground = true, Name = _name }.Start();
        }
    }
}
