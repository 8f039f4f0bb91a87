/*
 * Runs a delete function over the ids one at a time, awaiting each call, and stops calling it
 * after the first failed result. Every later id gets a shared 404 "Interrupted." result and a log
 * entry instead.
 */
using System.Net;

using NLog;

using RoleSettingApp.Models.Middlewares;

namespace RoleSettingApp.Common
{
    public class MiddlewareUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static async Task<List<ControlResult>> DeleteUntilFailureAsync(
            List<int> removeIds,
            Func<int, Task<ControlResult>> deleteFunc)
        {
            List<ControlResult> results = new();
            ControlResult interrupted = new(
                false,
                HttpStatusCode.NotFound,
                new ResponseMessage { Code = $"{(int)HttpStatusCode.NotFound}", Message = "Interrupted." });

            string funcName = deleteFunc.Method.Name;
            bool continueExecution = true;

            // The results hold one entry per id, in the order of removeIds. For ids 3, 5, 7 where
            // 5 fails, the results are success, the failure, then interrupted.
            foreach (int id in removeIds)
            {
                if (continueExecution)
                {
                    var result = await deleteFunc(id);
                    results.Add(result);

                    if (!result.IsSuccess)
                    {
                        continueExecution = false;
                    }
                }
                else
                {
                    Logger.Info($"{funcName}({id}): Interrupted.");
                    results.Add(interrupted);
                }
            }

            return results;
        }
    }
}
