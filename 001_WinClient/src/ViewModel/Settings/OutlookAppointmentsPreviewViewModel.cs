/*
 * Fills a read-only preview list with the Outlook appointments held by
 * _applicationBase.OutlookCalendarPresence. Initialize builds the list by calling
 * FillAppointmentsList. Nothing else in the class refreshes the list, so later calendar changes
 * appear only when Initialize runs again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using System.Collections.Specialized;
using OutlookInterop;
using System.Linq;
using QUAROZO.Domain.Services.Outlook;
using Newtonsoft.Json;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using Microsoft.Win32;

namespace WinClient.ViewModel.Settings
{
    public class OutlookAppointmentsPreviewViewModel : INotifyPropertyChanged, IDisposable
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel = null;

        StringCollection _activeCalendars = new StringCollection();
        ObservableCollection<OutlookAppointment> _appointments = new ObservableCollection<OutlookAppointment>();

        public OutlookAppointmentsPreviewViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            FillAppointmentsList();
        }
        public ObservableCollection<OutlookAppointment> Appointments
        {
            get { return _appointments; }
        }

        #region Inner Methods

        /// <summary>
        /// Copies the timed appointments and the full-day appointments into separate lists and
        /// sorts each by Start. It then lists every timed appointment before every full-day one.
        /// For example, timed entries at 14:00 and 09:00 plus one full-day entry give 09:00, 14:00,
        /// full-day, even when the full-day start is earlier. OrderBy is stable, so entries with
        /// equal starts keep their source order.
        /// </summary>
        private void FillAppointmentsList()
        {
            var listInDay = new List<OutlookAppointment>();
            listInDay.AddRange(_applicationBase.OutlookCalendarPresence.Appointments);
            var xAppsInDay = listInDay.OrderBy(x => x.Start).ToList();

            var listFullDay = new List<OutlookAppointment>();
            listFullDay.AddRange(_applicationBase.OutlookCalendarPresence.AppointmentsFullDay);
            var xAppsFullDay = listFullDay.OrderBy(x => x.Start).ToList();

            // Clearing first stops repeated calls from duplicating entries. The
            // ObservableCollection raises a reset and then one add per item, so bound lists follow
            // along.
            _appointments.Clear();
            foreach (var app in xAppsInDay)
            {
                _appointments.Add(app);
            }
            foreach (var app in xAppsFullDay)
            {
                _appointments.Add(app);
            }
        }

        #endregion Inner Methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion IDisposable Members


    }
}
