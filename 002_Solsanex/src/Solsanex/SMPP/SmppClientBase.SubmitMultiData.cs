using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solsanex.SMPP.Common;
using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
    /// <summary>
    /// This class provides a base class for SMPP client class.
    /// </summary>
    public abstract partial class SmppClientBase : IDisposable
    {
        #region Public methods
        /// <summary>
        /// Submits multiple messages asynchronously.
        /// </summary>
        /// <param name="pduList">A list of DataSm objects.</param>
        /// <returns>The task object representing DataSmResp responses [].</returns>
        public async Task<DataSmResp[]> SubmitMultiDataAsync(DataSm[] pduList)
        {
            var taskList = new List<Task>();
            var length = pduList.Length;

            // All submits start before any is awaited, so the messages are in flight together.
            for (var i = 0; i < length; i++)
            {
                DataSm data = pduList[i];
                taskList.Add(SubmitData(data));
            }

            // If any submit faults, the await rethrows and no replies are returned.
            await Task.WhenAll(taskList);

            // Each task is a Task<DataSmResp>, so the cast succeeds. Results are read in list
            // order, so reply i matches pduList[i] whatever order the replies arrived in.
            return taskList.Cast<Task<DataSmResp>>()
                           .Select(t => t.Result)
                           .ToArray();
        }
        #endregion
    }
}
