/*
 * Runs an asynchronous operation for each item while keeping at most maxAsyncOperations of them
 * pending, and reports each finished task with the item that started it. The result overload
 * unwraps the task's result, and the Task<IEnumerable> overload awaits the sequence first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DocumentServicesExportAll.Services
{
    public static class TaskRunner
    {
        public static async Task Run<T, TResult>(this IEnumerable<T> data, Func<T, Task<TResult>> onCreate, Action<T, TResult> onComplete = null, int maxAsyncOperations = 5)
        {
            await Run<T>(data, onCreate, (d, task) => { onComplete?.Invoke(d, ((Task<TResult>)task).Result); }, maxAsyncOperations);
        }

        public static async Task Run<T>(this Task<IEnumerable<T>> data, Func<T, Task> onCreate, Action<T, Task> onComplete = null, int maxAsyncOperations = 5)
        {
            await Run(await data, onCreate, onComplete, maxAsyncOperations);
        }

        /// <summary>
        /// With 7 items and a limit of 5, adding the fifth, sixth and seventh each waits for one
        /// task to finish, leaving 4 awaited together at the end. A limit of 0 or 1 runs items one
        /// at a time.
        /// </summary>
        public static async Task Run<T>(this IEnumerable<T> data, Func<T, Task> onCreate, Action<T, Task> onComplete = null, int maxAsyncOperations = 5)
        {
            var taskList = new List<Task>();
            // Kept in step with taskList by index, because one task instance (such as a cached
            // completed task) can stand for several items.
            var taskData = new List<T>();

            foreach (var d in data)
            {
                taskList.Add(onCreate.Invoke(d));
                taskData.Add(d);

                if (taskList.Count >= maxAsyncOperations)
                {
                    Task completedTask = await Task.WhenAny(taskList);
                    // WhenAll rethrows once all pending tasks settle, so onComplete is not called
                    // for the failed item.
                    if (completedTask.IsFaulted || completedTask.IsCanceled)
                    {
                        await Task.WhenAll(taskList);
                    }

                    var index = taskList.IndexOf(completedTask);
                    taskList.RemoveAt(index);
                    onComplete?.Invoke(taskData[index], completedTask);
                    taskData.RemoveAt(index);
                }
            }

            if (taskList.Any())
            {
                await Task.WhenAll(taskList);
                if (onComplete != null)
                    for (var i = 0; i < taskList.Count; i++)
                        onComplete(taskData[i], taskList[i]);
            }
        }
    }
}
