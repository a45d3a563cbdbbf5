/*
 * Keeps live figures for one call-center queue (agent counts by state, waiting callers, active
 * calls and accumulated times) and reports changes through INotifyPropertyChanged. Every property
 * except Id has a setter that stores the field and then calls OnPropertyChanged with the property
 * name. None of these setters check for equality, so assigning an unchanged value still notifies.
 * UpdateWith refreshes an existing instance from a newer snapshot field by field, so subscribers
 * keep the same object.
 */
using System;
using System.ComponentModel;

namespace QUAROZO.Domain.Models.CallCenter;

public class CallCenterQueue : INotifyPropertyChanged
{
    private string _name;
    private CallCenterAgentStatusType _status;
    private int _agentsOnline;
    private int _agentsPaused;
    private int _agentsReworking;
    private int _agentsOffline;
    private int _agentsBusy;
    private int _waitingCallers;
    private DateTimeOffset? _forcedLogoutAt;
    private int _activeCalls;
    private TimeSpan _statusTime;
    private TimeSpan _totalCallsTime;
    private int _totalCallsCount;
    private TimeSpan _totalPauseTime;
    private TimeSpan _totalReworkingTime;

    #region Properties

    /// <summary>
    /// Plain auto-property: it raises no change event and UpdateWith leaves it alone.
    /// </summary>
    public int Id { get; set; }
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            // Property names are passed as string literals, so renaming a property means updating
            // its literal too, or listeners will watch a name that no longer exists.
            OnPropertyChanged("Name");
        }
    }
    public CallCenterAgentStatusType Status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
            OnPropertyChanged("Status");
        }
    }

    public int AgentsOnline
    {
        get { return _agentsOnline; }
        set
        {
            _agentsOnline = value;
            OnPropertyChanged("AgentsOnline");
        }
    }

    public int AgentsPaused
    {
        get { return _agentsPaused; }
        set
        {
            _agentsPaused = value;
            OnPropertyChanged("AgentsPaused");
        }
    }

    public int AgentsReworking
    {
        get { return _agentsReworking; }
        set
        {
            _agentsReworking = value;
            OnPropertyChanged("AgentsReworking");
        }
    }

    public int AgentsOffline
    {
        get { return _agentsOffline; }
        set
        {
            _agentsOffline = value;
            OnPropertyChanged("AgentsOffline");
        }
    }

    public int AgentsBusy
    {
        get { return _agentsBusy; }
        set
        {
            _agentsBusy = value;
            OnPropertyChanged("AgentsBusy");
        }
    }

    public int WaitingCallers
    {
        get { return _waitingCallers; }
        set
        {
            _waitingCallers = value;
            OnPropertyChanged("WaitingCallers");
        }
    }

    /// <summary>
    /// Nullable, so it can stay unset. UpdateWith does not copy it, so it keeps whatever was last
    /// assigned to this instance.
    /// </summary>
    public DateTimeOffset? ForcedLogoutAt
    {
        get { return _forcedLogoutAt; }
        set
        {
            _forcedLogoutAt = value;
            OnPropertyChanged("ForcedLogoutAt");
        }
    }

    public int ActiveCalls
    {
        get { return _activeCalls; }
        set
        {
            _activeCalls = value;
            OnPropertyChanged("ActiveCalls");
        }
    }

    public TimeSpan StatusTime
    {
        get { return _statusTime; }
        set
        {
            _statusTime = value;
            OnPropertyChanged("StatusTime");
        }
    }

    public TimeSpan TotalCallsTime
    {
        get { return _totalCallsTime; }
        set
        {
            _totalCallsTime = value;
            OnPropertyChanged("TotalCallsTime");
        }
    }

    public int TotalCallsCount
    {
        get { return _totalCallsCount; }
        set
        {
            _totalCallsCount = value;
            OnPropertyChanged("TotalCallsCount");
        }
    }

    public TimeSpan TotalPauseTime
    {
        get { return _totalPauseTime; }
        set
        {
            _totalPauseTime = value;
            OnPropertyChanged("TotalPauseTime");
        }
    }

    public TimeSpan TotalReworkingTime
    {
        get { return _totalReworkingTime; }
        set
        {
            _totalReworkingTime = value;
            OnPropertyChanged("TotalReworkingTime");
        }
    }

    #endregion

    /// <summary>
    /// Copies 14 of the 15 notifying properties from queue, one setter at a time, so each raises
    /// its own PropertyChanged even when the value is the same. Id and ForcedLogoutAt stay as they
    /// are. A null queue throws NullReferenceException on the first read.
    /// </summary>
    public void UpdateWith(CallCenterQueue queue)
    {
        Name = queue.Name;
        Status = queue.Status;
        AgentsOnline = queue.AgentsOnline;
        AgentsBusy = queue.AgentsBusy;
        AgentsOffline = queue.AgentsOffline;
        AgentsPaused = queue.AgentsPaused;
        AgentsReworking = queue.AgentsReworking;
        WaitingCallers = queue.WaitingCallers;
        ActiveCalls = queue.ActiveCalls;
        StatusTime = queue.StatusTime;
        TotalCallsTime = queue.TotalCallsTime;
        TotalCallsCount = queue.TotalCallsCount;
        TotalPauseTime = queue.TotalPauseTime;
        TotalReworkingTime = queue.TotalReworkingTime;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        // With no subscribers the event is null and nothing is invoked.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
