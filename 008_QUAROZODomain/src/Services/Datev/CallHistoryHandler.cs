/*
 * Keeps a local call-history database in step with call records. AddCallAsync stores one record,
 * SynchronizeAsync purges old rows and merges a supplied list, and GetCallFromTS2goID looks a row
 * up by TeamSipId. Both writes run on a thread-pool task and are serialized by one static
 * semaphore that all instances share. They wait on the application shutdown token, so no write
 * begins once shutdown is requested. Each operation opens and disposes its own context, and errors
 * in the writes are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;

using QUAROZO.Domain.Models.Database.DatevCallhistory;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;

using static QUAROZO.Domain.Models.Database.DatevCallhistory.DatevCallhistoryContext;

namespace QUAROZO.Domain.Services.Datev
{
    class CallHistoryHandler
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so writes from different handler instances never run at the same time.
        /// </summary>
        private static readonly SemaphoreSlim s_mutex = new(1, 1);

        private readonly ApplicationBaseX _applicationBase;

        private DatevController _datevController;

        public CallHistoryHandler(DatevController datevController)
        {
            _datevController = datevController;
            _applicationBase = ApplicationBaseX.Instance();
        }

        internal async Task AddCallAsync(HistoryItem historyItem)
        {
            await Task.Run(() =>
            {
                // A cancelled Wait throws OperationCanceledException without taking the semaphore,
                // and that exception is caught and logged like any other error. This flag makes
                // the finally block release only a semaphore that was actually acquired.
                bool locked = false;
                try
                {
                    s_mutex.Wait(_applicationBase.ApplicationShutdowncancellationToken);
                    locked = true;
                    //No interuption when locked
                    if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
                    { return; }

                    // Reached only when shutdown was not requested after the lock was taken. A
                    // fresh context per call means no tracked entities carry over between calls.
                    using (var context = new DatevCallhistoryContext())
                    {
                        context.HistoryItems.Add(historyItem);
                        context.SaveChanges();
                    }
                }
                catch (Exception e)
                {
                    log.Error(@"Error writing call to history", e);
                }
                finally
                {
                    if (locked)
                    { s_mutex.Release(); }
                }
            });
        }

        internal async Task SynchronizeAsync(ICollection<HistoryItem> history)
        {
            await Task.Run(() =>
            {
                bool locked = false;
                try
                {
                    s_mutex.Wait(_applicationBase.ApplicationShutdowncancellationToken);
                    locked = true;
                    //No interuption when locked
                    if (_applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
                    { return; }

                    using (var context = new DatevCallhistoryContext())
                    {
                        // The cutoff is the local time minus 365 days, passed as text. A run at
                        // noon deletes every row that began before noon 365 days earlier, and this
                        // happens before the merge.
                        DateTime gracePeriodStart = DateTime.Now - new TimeSpan(365, 0, 0, 0);
                        string? delSql = "DELETE FROM HistoryItem WHERE Begin < {0}";
                        context.Database.ExecuteSqlRaw(delSql, gracePeriodStart.ToString("yyyy-MM-dd HH:mm:ss"));
                        foreach (var teamsipItem in history)
                        {

                            // Items whose TeamSipId is already stored are skipped, so repeating a
                            // sync with the same list inserts nothing new.
                            if (!context.HistoryItems.Any(i => i.TeamSipId == teamsipItem.TeamSipId))
                            {
                                //      searches in a given time range from end to begin parameter for call-history entries with a searching callstate
                                int maxaccuracy = 15; //in seconds
                                // Searches for a stored row that has no TeamSipId, the same Number
                                // and Direction, and a Begin within ±maxaccuracy seconds of the
                                // item's Begin. Here begin holds the upper bound and end the
                                // lower. With 15 the window is Begin−15s to Begin+15s.
                                bool found = false;
                                do
                                {
                                    TimeSpan ts = new TimeSpan(0, 0, maxaccuracy);
                                    DateTime begin = teamsipItem.Begin + ts;
                                    DateTime end = teamsipItem.Begin - ts;
                                    String? selSql = "SELECT * FROM HistoryItem WHERE TeamSipId IS NULL AND " +
                                                "Number = {0} AND " +
                                                "Direction = {1} AND " +
                                                "Begin >= {2} AND " +
                                                "Begin <= {3}";
                                    List<HistoryItem> results = context.HistoryItems.FromSqlRaw(selSql,
                                                $"{teamsipItem.Number}",
                                                $"{teamsipItem.Direction}",
                                                end.ToString("yyyy-MM-dd HH:mm:ss"),
                                                begin.ToString("yyyy-MM-dd HH:mm:ss")).ToList();
                                    // No candidate at this width, and a narrower window cannot
                                    // find more, so the search stops and the item is inserted as
                                    // new.
                                    if (results.Count == 0)
                                    {
                                        break;
                                    }
                                    else if (results.Count == 1)
                                    {
                                        //Update of existing entries with missing TeamSipId => one time pro entry
                                        HistoryItem historyItemNoTeamSipId = results[0];
                                        // Exactly one candidate, so it is adopted. TeamSipId,
                                        // Duration and CallState are copied onto the tracked row,
                                        // and SaveChanges writes the update.
                                        historyItemNoTeamSipId.TeamSipId = teamsipItem.TeamSipId;
                                        historyItemNoTeamSipId.Duration = teamsipItem.Duration;
                                        historyItemNoTeamSipId.CallState = teamsipItem.CallState;
                                        found = true;
                                        break;
                                    }
                                    else
                                    {
                                        // More than one candidate, so the window shrinks by one
                                        // second and the query repeats. If it is still ambiguous
                                        // at ±1s the loop ends with found false and the item is
                                        // inserted.
                                        maxaccuracy--;
                                    }
                                } while (maxaccuracy > 0);


                                if (!found)
                                {
                                    context.HistoryItems.Add(teamsipItem);
                                }
                            }


                        }
                        // One SaveChanges commits all inserts and updates from the loop. The
                        // DELETE above has already executed on its own.
                        context.SaveChanges();
                    }

                    CheckForAdressaten();
                }
                catch (Exception e)
                {
                    log.Error(@"Error synchronizing history", e);
                }
                finally
                {
                    if (locked)
                    { s_mutex.Release(); }
                }
            });
        }

        private void CheckForAdressaten()
        {
            using (var context = new DatevCallhistoryContext())
            {
                var callwithoutadr = context.HistoryItems
                    .Where(a => string.IsNullOrWhiteSpace(a.AdressatenId))
                    .ToList();

                foreach (var call in callwithoutadr)
                {
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the first row with this TeamSipId, or null if there is none. It takes no
        /// semaphore.
        /// </summary>
        public HistoryItem GetCallFromTS2goID(long id)
        {
            using (var context = new DatevCallhistoryContext())
            {
                return context.HistoryItems
                    .Where(i => i.TeamSipId == id)
                    .FirstOrDefault();
            }
        }

    }
}
