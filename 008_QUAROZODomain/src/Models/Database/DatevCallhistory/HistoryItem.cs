using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUAROZO.Domain.Models.Database.DatevCallhistory
{
    /// <summary>
    /// Entity mapped to the "HistoryItem" table; one call of DATEV's call journal. TeamSipId is
    /// the id of the server's call history entry and stays null until a sync links the call.
    /// Begin and End are stored as text, truncated to seconds by the writers.
    /// </summary>
    [Table("HistoryItem")]
    public class HistoryItem
    {
        public long Id { get; set; }
        public long? TeamSipId { get; set; }
        public string DatevId { get; set; }
        public string AdressatenId { get; set; }
        public string Adressatenname { get; set; }
        public string DataSource { get; set; }
        public string Number { get; set; }
        public string Direction { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public long? Duration { get; set; }
        public long? CallState { get; set; }
    }
}
