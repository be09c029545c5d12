using System;

namespace UnityFramework
{
    /// <summary>
    /// Project logging. Init is the first step of start-up; it announces that logging has started.
    /// </summary>
    public class ULog
    {
        private static ULog _instance;

        public static ULog Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ULog();
                }
                return _instance;
            }
        }

        private bool _inited;

        public void Init()
        {
            if (_inited)
            {
                return;
            }
            _inited = true;
            Console.WriteLine("ULog: logging started");
        }
    }
}
