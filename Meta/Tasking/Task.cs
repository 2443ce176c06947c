/*
 * Runs one configured TaskNode on a repeating timer. The constructor copies the interval and the
 * enabled flag from the node. InitializeTimer builds a MetaTimer or a NetTimer, depending on
 * TaskConfig's TimerType. On each tick the callback runs the node's ITask, either on every tick
 * or, when Timing is set, only on the tick that falls within one interval after the configured
 * hour and minute. A tick that carries an id other than TaskRuntime's current id disposes the
 * task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Meta.Tasking{
    public class Task:IDisposable{
        #region Timer-related
        protected int Interval {
            get{
                // Converts minutes to milliseconds, so 15 minutes become 900000.
                return Minutes*60*1000;
            }
        }

        private ITimer _timer;
        private bool disposed = false;
        #endregion

        #region Constructors
        public Task(TaskNode tn){
            _node = tn;
            _minutes = tn.Interval;
            _enabled = tn.Enabled;
        }
        #endregion

        #region Create timer
        public void InitializeTimer(Guid id){
            // A timer is built only once and only for an enabled task, and it first fires after
            // one interval, then every interval.
            if (_timer == null && Enabled){
                if (TaskConfig.GetConfig().TimerType == "thread"){
                    _timer = new MetaTimer(
                             new TimerCallback(timer_Callback),
                             id,
                             Interval,
                             Interval);
                } else{
                    _timer = new NetTimer(
                         new TimerCallback(timer_Callback),
                         id,
                         Interval,
                         Interval);
                }
            }
        }
        #endregion

        private void timer_Callback(object state){
            Guid guid=(Guid)state;
            if (guid!=TaskRuntime.Instance().CurrentId){
                Dispose();
                return;
            }

            if (!Enabled){
                return;
            }
					  
            // Stops ticking while the task runs; the Change call below re-arms it, so the next
            // tick is counted from the end of this run.
            _timer.Change(-1, -1);

            if (!Timing){
                ExecuteTask();
            } else{
                int _tmpMin;

                //每天只执行一次
                DateTime dt= DateTime.Now;

                //先判断小时，再判断分钟
                _tmpMin=(dt.Hour-Hour)*60+DateTime.Now.Minute-Minute;
                // The minutes past the set time must fall within one interval. With Hour 2, Minute
                // 30 and Minutes 15, a tick at 2:40 gives 10 and runs, while 2:25 (-5) and 2:50
                // (20) are skipped, so at most one tick a day qualifies.
                if(_tmpMin>=0 && _tmpMin < Interval/(60*1000)){
                    ExecuteTask();
                }
            }

            if (Enabled){
                _timer.Change(Interval, Interval);
            } else{
                Dispose();
            }
        }

        #region Execution
        public void ExecuteTask(){
            _isRunning = true;

            // If the node yields no task instance, nothing runs and the start and end times keep
            // their earlier values.
            ITask tk = _node.TaskInstance();

            if (tk != null){
                _lastStart = DateTime.Now;
                try{
                    tk.Execute(this);
                    _lastEnd=DateTime.Now;
                } catch (Exception ex){
                    // Failures are logged with the task name and swallowed, and the end time is
                    // still recorded, so later ticks continue.
                    Meta.Diagnostics.Log.WriteError(DateTime.Now.ToString() +"\r\n-"+ this._node.Name + ResourceLoader.GetString("Runtime error") + ":\r\n" +  ex.ToString());

                    _lastEnd=DateTime.Now;
                }
            }

            _isRunning = false;
        }
        #endregion

        #region Properties
        //最后运行时间
        private DateTime _lastStart;
        public bool IsRunning{
            get{ return _isRunning; }
        }
        //最后启动时间
        public DateTime LastStarted{
            get { return _lastStart; }
        }
        //最后终止时间
        private DateTime _lastEnd;
        public DateTime LastEnd{
            get { return _lastEnd; }
        }
        //线程类型
        public TaskThreadType ThreadType{
            get { return _node.ThreadType;}
        }
        //是否定时
        public bool Timing{
            get { return _node.Timing;}
        }
        //定时时间 - 小时
        public int Hour{
            get { return _node.Hour;}
        }
        //定时时间 - 分钟
        public int Minute{
            get { return _node.Minute;}
        }
        //间隔时间
        private int _minutes=15;
        public int Minutes{
            get { return _minutes;}
            set{ _minutes = value;}
        }
        //任务名称
        public string Name{
            get { return _node.Name;}
        }
        //是否有效
        private bool _enabled;
        public bool Enabled{
            get {return _enabled;}
        }
        private bool _isRunning;
        private TaskNode _node;
        #endregion

        public void Dispose(){
            if (_timer!=null && !disposed){
                lock(this){
                    //安全的销毁时钟
                    _timer.Dispose();
                    _timer = null;
                    disposed = true;
                }
            }
        }
    }
}
