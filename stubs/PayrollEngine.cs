// Stand-in for the host product's payroll engine (SoldeVex.ZentaRa.Product.HR.PY): the process-wide
// cache of custom variables, the wage type and personal overtime and schedule records that the
// engine hands to the extension, and HR_PY's working-day counts. Only the members src/ calls.
using System.Collections.Generic;
using System.Linq;
using SoldeVex.ZentaRa.Product.Core.DataComponent;

namespace SoldeVex.ZentaRa.Product.HR.PY
{
    public class PayrollDataCache
    {
        public static readonly PayrollDataCache Instance = new PayrollDataCache();

        private PayrollDataCache()
        {
        }

        /// <summary>The custom variables of the payroll process, one dictionary for the process.</summary>
        public Dictionary<string, object> CustomVariable { get; } = new Dictionary<string, object>();
    }

    public class WageType
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal Number { get; set; }
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Flag { get; set; }
        public hr_cu0300 Configuration { get; set; }
    }

    /// <summary>One overtime record of an employee, with the day and schedule type it falls on.</summary>
    public class PersonalOvertime
    {
        public string daytype { get; set; }
        public string wstype { get; set; }
        public PersonalOvertimeData overtime_data { get; set; }
    }

    /// <summary>Times are "HHmm"; day_before_flag "1" marks an overtime that ends the next day.</summary>
    public class PersonalOvertimeData
    {
        public string overtime_type { get; set; }
        public string time_start { get; set; }
        public string time_end { get; set; }
        public string day_before_flag { get; set; }
    }

    public class PersonalOvertimeCombine
    {
    }

    /// <summary>One day (yyyyMMdd) of an employee's work schedule.</summary>
    public class PersonalWorkShedule
    {
        public string date { get; set; }
        public bool working_day { get; set; }
    }
}

namespace SoldeVex.ZentaRa.Product.HR.PY.HR_PY
{
    public class HR_PY
    {
        /// <summary>The schedule's working days from startDate to endDate, both included.</summary>
        public int GetWorkingDay(List<PersonalWorkShedule> schedule, string startDate, string endDate, string prorateType)
        {
            return schedule.Count(d => d.working_day && d.date.CompareTo(startDate) >= 0 && d.date.CompareTo(endDate) <= 0);
        }

        /// <summary>The base of a proration: the schedule's working days of the whole period.</summary>
        public int GetBaseProrate(List<PersonalWorkShedule> schedule, string prorateType, string prorateMethod, string startPeriod, string endPeriod)
        {
            return GetWorkingDay(schedule, startPeriod, endPeriod, prorateType);
        }
    }
}
