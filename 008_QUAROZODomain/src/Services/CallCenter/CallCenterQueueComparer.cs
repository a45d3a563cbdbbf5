/*
 * Treats two queues as equal when both are non-null and have the same Id, and hashes on that Id,
 * for Except in polling.
 */
using QUAROZO.Domain.Models.CallCenter;
using System.Collections.Generic;

#nullable disable
namespace QUAROZO.Domain.Services.CallCenter
{
  public class CallCenterQueueComparer : IEqualityComparer<CallCenterQueue>
  {
    public bool Equals(CallCenterQueue x, CallCenterQueue y)
    {
      return x != null && y != null && x.Id == y.Id;
    }

    public int GetHashCode(CallCenterQueue obj) => obj.Id.GetHashCode();
  }
}
