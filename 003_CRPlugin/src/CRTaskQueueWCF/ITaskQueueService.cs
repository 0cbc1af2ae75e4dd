/*
 * Declares the WCF contract for a task queue that passes tasks as JSON strings: SetTask adds one,
 * GetTask takes one or returns null, and GetQueueCount reports the size.
 */
using System.ServiceModel;

namespace CRTaskQueueWCF
{
    [ServiceContract]
    public interface ITaskQueueService
    {
        /// <summary>
        /// 取一个任务出来,没取到返回null
        /// </summary>
        [OperationContract]
        string GetTask();

        /// <summary>
        /// 设置一个任务到队列中去
        /// </summary>
        [OperationContract]
        void SetTask(string taskJosn);

        /// <summary>
        /// 返回队列中数量
        /// </summary>
        [OperationContract]
        int GetQueueCount();
    }
}
