/*
 * Holds the category, counter and instance names that identify one performance counter: the
 * category is fixed at construction, and the other two can be changed.
 */
namespace Meta.Diagnostics
{
    /// <summary>
    /// 性能计数器的类别、计数器名和实例名
    /// </summary>
    public class SimpleCounter
    {
        protected readonly string categoryName;

        public SimpleCounter(string categoryName)
        {
            this.categoryName = categoryName;
        }

        public string CounterName { get; set; }

        public string InstanceName { get; set; }
    }
}
