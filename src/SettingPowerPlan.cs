/*
 * Keeps running power totals per hour, per weekday and per day of the month, draws them as WPF
 * rectangle bar charts, and stores the hourly totals in an XML file. Load must run first: it reads
 * the file, fills the three lists for a chosen date and draws every bar through setAllPowerPlan.
 * Each value assigned to PowerValue is added to the current hour, weekday and day slots. While the
 * window is marked visible, the bars are also updated, and a chart's ceiling is raised once a bar
 * nears it. SavePowerPlan writes the current hour's total back and moves the slot indexes to the
 * present; all state is static and shared.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ZenraTix
{
    class SettingPowerPlan
    {
        /// <summary>
        /// Parsed store, null until Load runs; ClearValue and SavePowerPlan read its root, so both
        /// need Load first.
        /// </summary>
        static XDocument doc;

        /// <summary>
        /// Slot indexes into hours (0–23), week (0 = Sunday to 6 = Saturday) and month (day − 1,
        /// 0–30), set by Load and moved to the present time by SavePowerPlan.
        /// </summary>
        static int currentHour = 0;
        static int currentWeek = 0;
        static int currentMonth = 0;

        /// <summary>
        /// Chart ceilings: a total v is drawn v / max × 185 pixels high, and the setters keep each
        /// ceiling at or above its minimum step.
        /// </summary>
        static double maxDaily = 30000;
        static double maxWeek = 160000;
        static double maxMonth = 100;


        /// <summary>
        /// The code reads these panels' children as Rectangles by index, so they need at least 7
        /// (week), 33 (real-time), 24 (daily) and 31 (month) children.
        /// </summary>
        static StackPanel weekStackPanel = new StackPanel();
        static StackPanel realTimeStackPane = new StackPanel();
        static StackPanel dailyStackPanel = new StackPanel();
        static StackPanel monthStackPanel = new StackPanel();
        static double powerValue = 0;
        static bool isWindowsVisible = false;

        /// <summary>
        /// Load rebuilds these lists to 24, 7 and 31 slots, and the setters and reset methods index
        /// into them directly.
        /// </summary>
        static List<double> hours = new List<double>();
        static List<double> week = new List<double>();
        static List<double> month = new List<double>();

        static DateTime loadedDate = DateTime.Today;

        /// <summary>
        /// Data folder under the user's Documents folder, created by Load when missing.
        /// </summary>
        public static  string m_sProfileFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+ "\\MIVOLIX DIRECT";

        /// <summary>
        /// XML store, despite its extension, read by Load and rewritten whole by SavePowerPlan and
        /// ClearValue.
        /// </summary>
        static string PowerPlanFileNameXML = m_sProfileFullPath + "\\pcops.txt";

        public static double MaxDaily
        {
            get { return maxDaily; }
            set
            {
                // The floor of one 30000 step keeps the divisor non-zero after a reset or on an
                // empty day.
                if (value <= 30000)
                    value = 30000;
                // Existing bars are scaled by old max / new max so that they still match their
                // totals: a 92.5-pixel bar at 30000 becomes 46.25 at 60000. The old field is read
                // here, before it is overwritten.
                foreach (Rectangle rect in DailyStackPanel.Children)
                    rect.Height = rect.Height / 185 * maxDaily / value * 185;
                maxDaily = value;
                // The new ceiling is also handed to Tab_PowerPlan.DailyMax.
                Tab_PowerPlan.DailyMax = value;
            }
        }

        public static double MaxWeek
        {
            get { return maxWeek; }
            set
            {
                // The week floor and growth step are both 160000.
                if (value <= 160000)
                    value = 160000;
                foreach (Rectangle rect in WeekStackPanel.Children)
                    rect.Height = rect.Height / 185 * maxWeek / value * 185;
                maxWeek = value;
                Tab_PowerPlan.WeekMax = value;
            }
        }

        public static double MaxMonth
        {
            get { return maxMonth; }
            set
            {
                // The month ceiling uses the same 160000 floor as the week, matching the step used
                // by setMonthVaule and setAllPowerPlan.
                if (value <= 160000)
                    value = 160000;
                foreach (Rectangle rect in MonthStackPanel.Children)
                    rect.Height = rect.Height / 185 * maxMonth / value * 185;
                maxMonth = value;
                Tab_PowerPlan.MonthlyMax = value;
            }
        }

        public static double PowerValue
        {
            get
            {
                return powerValue;
            }

            // Assigning adds the reading to the current slots rather than replacing them, so the
            // lists must already hold those indexes, which Load ensures.
            set
            {
                hours[currentHour] += value;
                week[currentWeek] += value;
                month[currentMonth] += value;
                // Bars are redrawn only while visible; setting IsWindowsVisible to true later
                // rebuilds them from the lists, so readings taken while hidden still show.
                if (isWindowsVisible)
                {
                    setRealTimeVaule(value);
                    setDailyVaue(value);
                    setWeekVaule(value);
                    setMonthVaule(value);
                }
            }
        }

        /// <summary>
        /// The panel setters let the UI supply its own containers; the rectangles must be in place
        /// before Load draws into them.
        /// </summary>
        public static StackPanel DailyStackPanel
        {
            get
            {
                return dailyStackPanel;
            }

            set
            {
                dailyStackPanel = value;
            }
        }

        public static StackPanel RealTimeStackPane
        {
            get
            {
                return realTimeStackPane;
            }

            set
            {
                realTimeStackPane = value;
            }
        }

        public static StackPanel WeekStackPanel
        {
            get
            {
                return weekStackPanel;
            }

            set
            {
                weekStackPanel = value;
            }
        }

        public static StackPanel MonthStackPanel
        {
            get
            {
                return monthStackPanel;
            }

            set
            {
                monthStackPanel = value;
            }
        }

        /// <summary>
        /// A list replaced through these setters skips Load's sizing, yet the slot indexes still
        /// assume 24, 7 and 31 entries.
        /// </summary>
        public static List<double> Hours
        {
            get
            {
                return hours;
            }

            set
            {
                hours = value;
            }
        }

        public static List<double> Week
        {
            get
            {
                return week;
            }

            set
            {
                week = value;
            }
        }

        public static List<double> Month
        {
            get
            {
                return month;
            }

            set
            {
                month = value;
            }
        }

        public static bool IsWindowsVisible
        {
            get
            {
                return isWindowsVisible;
            }

            set
            {
                isWindowsVisible = value;
                int count = RealTimeStackPane.Children.Count;

                // Hiding clears only the real-time strip, because it has no backing list; showing
                // redraws the other three charts from their totals.
                if (value == false)
                {
                    for (int i = 0; i < count; i++)
                        (RealTimeStackPane.Children[i] as Rectangle).Height = 0;
                }
                else
                {
                    setAllPowerPlan();
                }


            }
        }

        /// <summary>
        /// Scrolls the real-time strip: the bar at index 32 is taken off the end, given the new
        /// height and put back at index 0, pushing the rest one place along. The height is value ×
        /// 3.08 with no ceiling, so 50 gives 154 pixels.
        /// </summary>
        static void setRealTimeVaule(double Value)
        {
            Rectangle rect = RealTimeStackPane.Children[32] as Rectangle;

            realTimeStackPane.Children.Remove(rect);
            rect.Height = Value * 3.08;
            realTimeStackPane.Children.Insert(0, rect);
        }

        static void setWeekVaule(double Value)
        {
            Rectangle rect = WeekStackPanel.Children[currentWeek] as Rectangle;

            // targetMax reduces to the week total plus 10% of maxWeek, so the ceiling rises by one
            // 160000 step once the total passes 90% of it. With max 160000, a total of 150000
            // gives 166000, and the max becomes 320000.
            double height = week[currentWeek] / maxWeek * 185;

            double targetMax = height / 185 * maxWeek + maxWeek * 0.1;
            if (maxWeek < targetMax)
                MaxWeek = maxWeek + 160000;

            // The height is set after any rescale, from the max now in effect.
            rect.Height = week[currentWeek] / maxWeek * 185;
        }

        static void setMonthVaule(double Value)
        {
            Rectangle rect = MonthStackPanel.Children[currentMonth] as Rectangle;

            // This is the same 90% test as the week, with 160000 steps.
            double height = month[currentMonth] / maxMonth * 185;

            double targetMax = height / 185 * maxMonth + maxMonth * 0.1;
            if (maxMonth < targetMax)
                MaxMonth = maxMonth + 160000;

            rect.Height = month[currentMonth] / maxMonth * 185;
        }

        static void setDailyVaue(double Value)
        {
            Rectangle rect = DailyStackPanel.Children[currentHour] as Rectangle;

            // This is the same 90% test with 30000 steps: a 28000 total against 30000 gives 31000,
            // so the ceiling becomes 60000.
            double height = hours[currentHour] / maxDaily * 185;

            double targetMax = height / 185 * maxDaily + maxDaily * 0.1;
            if (maxDaily < targetMax)
                MaxDaily = maxDaily + 30000;

            rect.Height = hours[currentHour] / maxDaily * 185;
        }

       /// <summary>
       /// Zeroes every hour total and bar, then restores the floor; the MaxDaily rescale leaves the
       /// zero-height bars at zero.
       /// </summary>
       public static void resetHours()
        {
            for (int i = 0; i < 24; i++)
            {
                hours[i] = 0;
                (DailyStackPanel.Children[i] as Rectangle).Height = 0;
            }
            MaxDaily = 30000;
        }

        public static void resetWeek()
        {
            for (int i = 0; i < 7; i++)
            {
                week[i] = 0;
                (WeekStackPanel.Children[i] as Rectangle).Height = 0;
            }
            MaxWeek = 160000;
        }

        public static void resetMonth()
        {
            for (int i = 0; i < 31; i++)
            {
                month[i] = 0;
                (MonthStackPanel.Children[i] as Rectangle).Height = 0;
            }
            MaxMonth = 160000;
        }

        /// <summary>
        /// Resets all three charts, then strips every child and attribute from the root and saves,
        /// so the file keeps only an empty root.
        /// </summary>
        public static void ClearValue()
        {
            resetHours();
            resetWeek();
            resetMonth();

            var root = doc.Element("root");
            root.RemoveAll();
            doc = new XDocument(root);
            doc.Save(PowerPlanFileNameXML);

        }

        /// <summary>
        /// Rebuilds all three lists for setDateTime from the store and redraws. The week and month
        /// charts come from per-day sums recomputed here.
        /// </summary>
        public static void Load(DateTime setDateTime)
        {
            hours.Clear();
            week.Clear();
            month.Clear();
            loadedDate = setDateTime;
            DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
            System.Globalization.Calendar cal = dfi.Calendar;
            var weekIndex = cal.GetWeekOfYear(loadedDate, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);

            // currentHour follows the clock, while currentWeek and currentMonth follow
            // setDateTime.
            currentHour = DateTime.Now.Hour;
            // A DayOfWeek formatted with "d" is its number, from Sunday = 0 to Saturday = 6.
            currentWeek = int.Parse(loadedDate.DayOfWeek.ToString("d"));
            currentMonth = loadedDate.Day - 1;

            if (!Directory.Exists(m_sProfileFullPath))
            {
                Directory.CreateDirectory(m_sProfileFullPath);
            }
            // A missing or unreadable file yields a fresh document with an empty root, so the
            // queries below find nothing and all slots become zero.
            try
            {
                if (File.Exists(PowerPlanFileNameXML))
                    doc = XDocument.Load(PowerPlanFileNameXML);
                else
                    doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("root", ""));
            }
            catch
            {
                doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("root", ""));
            }
            var root = doc.Element("root");

            // Dates and values are stored and parsed in the invariant culture, so a change of the
            // user's regional format still reads the file.
            var day = root.Descendants("Information").Where(target => loadedDate.ToShortDateString() == DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture).ToShortDateString())
                      .Descendants("Detal").OrderBy(target => int.Parse(target.Attribute("Houre").Value));   //LiNQ查詢


            // Entries come sorted by hour, and zeros fill each skipped hour, so entries for hours
            // 2 and 5 give 0,0,v2,0,0,v5. An hour at or below one already filled, or above 23,
            // pads the list to 24 and ends the loop.
            int iSlot = 0;
            foreach (var detal in day)
            {
               while (iSlot != int.Parse(detal.Attribute("Houre").Value) && iSlot < 24)
               {
                    hours.Add(0);
                    iSlot++;
                }

                if (iSlot > 23)
                    break;

                hours.Add(double.Parse(detal.Attribute("PowerValue").Value, CultureInfo.InvariantCulture));
                iSlot++;
            }

            for (int i = iSlot; i < 24; i++)
            {
                hours.Add(0);
            }


            // A day belongs to a week through the culture's calendar rule and first day of week,
            // in the same year, as the month query below also checks.
            var weekinform = from target in root.Descendants("Information").Where(target => loadedDate.Year == DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture).Year && weekIndex == cal.GetWeekOfYear(DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture), dfi.CalendarWeekRule, dfi.FirstDayOfWeek)).OrderBy(target => target.Attribute("Date").Value)
                      select target;   //LiNQ查詢



            // Each day's Power attribute is recomputed as the sum of its Detal values and written
            // into the document. This must run before GroupWeek, which sums Power, and every
            // Information needs a Power attribute.
            foreach (var data in weekinform)
            {
                double _count = 0;
                foreach (var detal in data.Descendants("Detal"))
                {
                   _count += double.Parse(detal.Attribute("PowerValue").Value, CultureInfo.InvariantCulture);
                }
                data.Attribute("Power").Value = _count.ToString(CultureInfo.InvariantCulture);
            }

            // Several Information elements with the same date are summed together, and the groups
            // are ordered Sunday first so that the padding loop below can fill the gaps.
            var GroupWeek = from num in weekinform
                            group num by DateTime.Parse(num.Attribute("Date").Value, CultureInfo.InvariantCulture) into g
                            orderby g.Key.DayOfWeek
                            select new { Power = g.Sum(num => double.Parse(num.Attribute("Power").Value, CultureInfo.InvariantCulture)), week = g.Key.DayOfWeek.ToString("d") };

            // The slots are filled as for hours: a week holding only Tuesday (2) gives
            // 0,0,p,0,0,0,0.
            iSlot = 0;
            foreach (var detal in GroupWeek)
            {
                while (iSlot != int.Parse(detal.week) && iSlot < 7)
                {
                    week.Add(0);
                    iSlot++;
                }

                if (iSlot > 7)
                    break;

                week.Add(detal.Power);
                iSlot++;
            }

            for (int i = iSlot; i < 7; i++)
            {
                week.Add(0);
            }

            int year = setDateTime.Year;
            int monthly = setDateTime.Month;




            // Selects the days in setDateTime's year and month, then recomputes each one's Power
            // as for the week.
            var monthData = from target in root.Descendants("Information").Where(target => year == DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture).Year && monthly == DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture).Month).OrderBy(target => target.Attribute("Date").Value)
                            select target;   //LiNQ查詢

            foreach (var data in monthData)
            {
                double _count = 0;
                foreach (var detal in data.Descendants("Detal"))
                {
                    _count += double.Parse(detal.Attribute("PowerValue").Value, CultureInfo.InvariantCulture);
                }
                data.Attribute("Power").Value = _count.ToString(CultureInfo.InvariantCulture);
            }



            // Groups by date and keeps the day number, which picks the slot below.
            var monthGroup = from num in monthData
                            group num by DateTime.Parse(num.Attribute("Date").Value, CultureInfo.InvariantCulture) into g
                            orderby g.Key
                            select new { Power = g.Sum(num => double.Parse(num.Attribute("Power").Value, CultureInfo.InvariantCulture)), day = g.Key.Day };

            // Day d goes to slot d − 1, and the list is padded to 31 whatever the month's length;
            // setAllPowerPlan hides the extra bars.
            iSlot = 0;
            int iMax = 31;
            foreach (var detal in monthGroup)
            {
                while (iSlot != detal.day - 1 && iSlot < iMax)
                {
                    month.Add(0);
                    iSlot++;
                }

                if (iSlot > iMax)
                    break;

                month.Add(detal.Power);
                iSlot++;
            }

            for (int i = iSlot; i < iMax; i++)
            {
                month.Add(0);
            }


            setAllPowerPlan();
        }

        /// <summary>
        /// Each ceiling is the next whole step above the largest total: a daily maximum of 45000
        /// gives (1 + 1) × 30000 = 60000, and all zeros give 30000. The setter rescales the old
        /// bars first, then the loops set every height afresh.
        /// </summary>
        static void setAllPowerPlan()
        {
            MaxDaily = ((int)hours.Max() / 30000 + 1) * 30000;

            for (int i = 0; i < 24; i++)
            {
                (DailyStackPanel.Children[i] as Rectangle).Height = hours[i] / MaxDaily * 185;
            }


            MaxWeek = ((int)week.Max() / 160000 + 1) * 160000;

            for (int i = 0; i < 7; i++)
            {
                (WeekStackPanel.Children[i] as Rectangle).Height = week[i] / MaxWeek * 185;
            }


            MaxMonth = ((int)month.Max() / 160000 + 1) * 160000;
            // The visible month bars follow the length of the clock's current month, not the
            // loaded date's. In a 28-day February, count is 27, so bars 0–27 show and 28–30 are
            // hidden.
            int count = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - 1;
            for (int i = 0; i <= count; i++)
            {
               Rectangle _rec = MonthStackPanel.Children[i] as Rectangle;
                _rec.Visibility = Visibility.Visible;

                _rec.Height = month[i] / MaxMonth * 185;
            }

            for (int i = count + 1; i <= 30; i++)
            {
                (MonthStackPanel.Children[i] as Rectangle).Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Writes the running total of currentHour into the store as one Detal for that hour, then
        /// points the slot indexes at the present time.
        /// </summary>
        public static void SavePowerPlan()
        {

            var root = doc.Element("root");

            doc = new XDocument(root);

            var time = DateTime.Now;

            // If the hour has rolled over since currentHour was set, the total belongs to the
            // previous hour: currentHour 14 saved at 15:00 is filed under hour 14. Just after
            // midnight, this step back also moves the date to the previous day.
            if (time.Hour != currentHour)
            {
                time = time.AddHours(-1);
            }

            // Both queries are deferred and run where they are used, so detal finds the hour's
            // entries under any Information for that date.
            var end = from target in root.Descendants("Information").Where(target => time.ToShortDateString() == DateTime.Parse(target.Attribute("Date").Value, CultureInfo.InvariantCulture).ToShortDateString())
                      select target;   //LiNQ查詢

            var detal = from target in end.Descendants("Detal").Where(target => time.Hour.ToString() == target.Attribute("Houre").Value)
                        select target;   //LiNQ查詢

            // A new day starts with Power "0"; Load recomputes Power from the Detal values later.
            if (end.Count() == 0)
            {
                XElement element = new XElement("Information",
                        new XAttribute("Date", time.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)),
                        new XAttribute("Power", "0"));

                XElement detalElement = new XElement("Detal",
                    new XAttribute("Houre", time.Hour),
                    new XAttribute("PowerValue", hours[currentHour].ToString(CultureInfo.InvariantCulture)));
                element.Add(detalElement);
                root.Add(element);
            }
            else
            {
                // The hour's entry is replaced rather than added to, because hours[currentHour]
                // already holds the hour's running total; the new Detal goes under the last
                // Information for the date.
                detal.Remove();
                XElement detalElement = new XElement("Detal",
                    new XAttribute("Houre", time.Hour),
                    new XAttribute("PowerValue", hours[currentHour].ToString(CultureInfo.InvariantCulture)));


                end.Last().Add(detalElement);
            }
            doc = new XDocument(root);
            // A failed save is ignored, and the totals stay in memory, so a later save writes them
            // again.
            try
            {
                doc.Save(PowerPlanFileNameXML);
            }
            catch
            {

            }
            // The indexes move only after saving, so later readings go into the new hour's slot;
            // that slot's old value is not cleared here.
            currentHour = DateTime.Now.Hour;
            currentWeek = int.Parse(DateTime.Now.DayOfWeek.ToString("d"));
            currentMonth = DateTime.Now.Day - 1;
        }

    }
}
