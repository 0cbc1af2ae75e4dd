/*
 * Defines six script commands that each subclass CRPlugin and work on dates and times: reading the
 * clock, converting between seconds-since-1970 and local date strings, shifting a date, extracting
 * one component, formatting or parsing, and measuring the span between two dates. Each Process
 * reads its inputs from ParamValues and stores its result in Variables under the first name in
 * OutParamNames, then calls FirstOutput. DateTime keeps going after an exception: it sets an
 * optional second out variable to false and still returns true. The other five return false after
 * passing a message and the exception text to WriteError. Check returns true, ShowConfigDialog
 * returns null, ExpressionReg is empty and StopChild does nothing in every class.
 */
using System;
using System.Windows.Forms;
using SolsaRen;
using Microsoft.VisualBasic;
using System.Diagnostics;
using System.Management;

namespace CR_Plugin
{
    /// <summary>
    /// Takes no input and stores the current local time as a formatted string rather than as a
    /// DateTime value, so later steps get text such as 09点05分07秒 after the date part.
    /// </summary>
    public class GetDateTime : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "GetDateTime(out 时间);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            try
            {
                // "HH" is the 24-hour clock, so 9 AM and 9 PM give 09点 and 21点.
                Variables[OutParamNames[0]] = System.DateTime.Now.ToString("yyyy年MM月dd日HH点mm分ss秒");
                // FirstOutput is reached only after the variable is assigned, so a formatting
                // exception skips it and goes straight to WriteError.
                this.FirstOutput();
                return true;
            }
            catch (Exception er)
            {
                this.WriteError("获取当前时间发生错误", er.Message);
                return false;
            }
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "GetDateTime"; }
        }

        public override string Intro
        {
            get { return "获取当前时间"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// Turns a count of seconds since the 1970 epoch into a local date and time string, the reverse
    /// of DateTimeToStamp.
    /// </summary>
    public class StampToDateTime : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "StampToDateTime(时间戳,out 日期时间);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
           
            try 
	        {	        
                double timestamp = Convert.ToDouble(ParamValues[0]);
                System.DateTime dt = System.DateTime.MinValue;
                // Worked example: a stamp of 3600 gives 01:00 UTC on the epoch day, which becomes
                // 09:00 on a machine whose local offset is UTC+8.
                System.DateTime epoch = new System.DateTime(1970, 1, 1);
                // The seconds are added to the UTC epoch and the sum is converted to local time, so
                // the offset in force on the target date, daylight saving included, applies.
                dt = TimeZone.CurrentTimeZone.ToLocalTime(epoch.AddSeconds(timestamp));
                // The parameterless ToString uses the current culture's general pattern, so the
                // text layout depends on the machine and any fractional seconds are dropped.
                Variables[OutParamNames[0]] = dt.ToString();
                this.FirstOutput(); 
	        }
	        catch (Exception er)
	        {
                // An out-of-range stamp makes AddSeconds throw ArgumentOutOfRangeException, and
                // execution lands here with no output assigned.
                this.WriteError("时间戳转换成时间", er.Message);
		        return false;
	        }
            return true; 
           
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "StampToDateTime"; }
        }

        public override string Intro
        {
            get { return "时间戳转换成时间"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// Turns a local date and time into seconds since the 1970 epoch, the reverse of
    /// StampToDateTime.
    /// </summary>
    public class DateTimeToStamp : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "DateTimeToStamp(日期时间,out 时间戳);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            try
            {
                // Convert.ToDateTime parses the input, and unparseable text throws into the catch,
                // so no stamp is written.
                System.DateTime dt = Convert.ToDateTime(ParamValues[0]);        
                System.DateTime epoch = new System.DateTime(1970, 1, 1);
                // The local input is converted to UTC with the offset in force on its own date, so
                // the subtraction yields UTC-based seconds. It mirrors StampToDateTime, so a round
                // trip through both returns the same stamp.
                TimeSpan ts = TimeZone.CurrentTimeZone.ToUniversalTime(dt) - epoch;
                // The stored value is the double TotalSeconds, not an integer, so an input half a
                // second past the epoch in UTC yields 0.5.
                Variables[OutParamNames[0]] = ts.TotalSeconds;
                this.FirstOutput();               
                
            }
	        catch (Exception er)
	        {
                this.WriteError("时间转换成时间戳语句发生错误", er.Message);
		        return false;
	        }
            return true;
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "DateTimeToStamp"; }
        }

        public override string Intro
        {
            get { return "时间转换成时间戳"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// Shifts a date by a whole number of one chosen unit and stores the result as a string.
    /// </summary>
    public class DateAdd : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "DateAdd(日期时间,\"类型(second;minute;hour;day;month;year)\",改变值,out 输出值);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            try
            {
                System.DateTime dt = Convert.ToDateTime(ParamValues[0]);
                
                // The unit name must match exactly, because the switch compares case-sensitively,
                // so "Day" or "days" falls through to the default branch.
                switch (this.ParamValues[1].toString())
                {
                    case "second":
                        // A negative change value moves the date backwards, and a result beyond
                        // the DateTime range throws into the catch.
                        dt = dt.AddSeconds(this.ParamValues[2].toInt());
                        break;
                    case "minute":
                        dt = dt.AddMinutes(this.ParamValues[2].toInt());
                        break;
                    case "hour":
                        dt = dt.AddHours(this.ParamValues[2].toInt());
                        break;
                    case "day":
                        dt = dt.AddDays(this.ParamValues[2].toInt());
                        break;
                    case "month":
                        // AddMonths clamps the day to the target month's length, so adding one
                        // month to a 31st lands on the 30th of a 30-day month.
                        dt = dt.AddMonths(Convert.ToInt32(this.ParamValues[2].toInt()));
                        break;
                    case "year":
                        dt = dt.AddYears(Convert.ToInt32(this.ParamValues[2].toInt()));
                        break;
                    default:
                        // An unknown unit is reported with the offending text and the method
                        // returns before any output is assigned or FirstOutput is called.
                        this.WriteError("输入的类型不对", this.ParamValues[1].toString());
                        return false;
                }
                // As in StampToDateTime, the result is a culture-dependent string without
                // fractional seconds.
                Variables[OutParamNames[0]] = dt.ToString();
                this.FirstOutput();
            }
            catch (Exception er)
            {
                this.WriteError("赋值语句发生错误", er.Message);
                return false;
            }
            return true;
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "DateAdd"; }
        }

        public override string Intro
        {
            get { return "重新计算时间"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// Parses a date and stores one component of it as an integer, such as Month in the range 1 to
    /// 12 or Hour in the range 0 to 23.
    /// </summary>
    public class DatePart : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "DatePart(日期,\"输出类型(second;minute;hour;day;month;year)\",out 输出值);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            try
            {
                System.DateTime dt = Convert.ToDateTime(ParamValues[0]);
                // The unit names here are the same six as in DateAdd and are matched
                // case-sensitively.
                switch (this.ParamValues[1].toString())
                {
                    case "second":
                        Variables[OutParamNames[0]] = dt.Second;
                        break;
                    case "minute":
                        Variables[OutParamNames[0]] = dt.Minute;
                        break;
                    case "hour":
                        Variables[OutParamNames[0]] = dt.Hour;
                        break;
                    case "day":
                        Variables[OutParamNames[0]] = dt.Day;
                        break;
                    case "month":
                        Variables[OutParamNames[0]] = dt.Month;
                        break;
                    case "year":
                        Variables[OutParamNames[0]] = dt.Year;
                        break;
                }
                this.FirstOutput();
                return true;
            }
            catch (Exception er)
            {
                this.WriteError("赋值语句发生错误", er.Message);
                return false;
            }
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "DatePart"; }
        }

        public override string Intro
        {
            get { return "得到日期中某部分"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// A general formatting and parsing command whose behaviour is chosen by how many input
    /// parameters were given, from zero to four.
    /// </summary>
    public class DateTime : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "DateTime([输出格式字符串,[时间字符串[,输入格式字符串[,\"zh-CN|en-US|ru-RU|ja-JP...\"]]]],out 时间变量[,out 是否为时间]);";
            }
         }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            // This flag stays true unless an exception is caught, and it is the only signal of
            // failure because the method returns true either way.
            bool isDateTime = true;
            try
            {
                if (this.ParamValues.Length == 0)
                {
                    Variables[OutParamNames[0]] = System.DateTime.Now.ToString();
                }
                else if (this.ParamValues.Length == 1)
                {
                    // With one parameter, that parameter is a .NET format string applied to the
                    // current time, so "HH:mm" gives something like "14:07".
                    Variables[OutParamNames[0]] = System.DateTime.Now.ToString(ParamValues[0].toString());
                }
                else if (this.ParamValues.Length == 2)
                {
                    // With two parameters, the second is parsed by Convert.ToDateTime in the
                    // current culture and then formatted with the first.
                    Variables[OutParamNames[0]] = Convert.ToDateTime(ParamValues[1]).ToString(ParamValues[0].toString());
                }
                else if (this.ParamValues.Length == 3)
                {
                    // With three parameters the input must match the given pattern exactly; for
                    // example "0830" with pattern "HHmm" and output format "HH:mm" gives "08:30"
                    // on today's date, since the pattern carries no date.
                    Variables[OutParamNames[0]] = System.DateTime.ParseExact(ParamValues[1].toString(), ParamValues[2].toString(), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AllowInnerWhite).ToString(ParamValues[0].toString());
                }
                else if (this.ParamValues.Length == 4)
                {
                    // An unknown culture name makes the CultureInfo constructor throw, which is
                    // caught below and clears the flag.
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(ParamValues[3].toString(), true);   //"ru-RU"
                    // When both the time string and its input pattern are empty, the fourth
                    // parameter only sets the culture used to format the current time.
                    if (ParamValues[1].toString() == "" && ParamValues[2].toString() == "")
                    {
                        Variables[OutParamNames[0]] = System.DateTime.Now.ToString(ParamValues[0].toString(), culture);
                    }
                    else
                    {
                        // Here the culture governs parsing only, because the final ToString uses
                        // the thread's current culture.
                        Variables[OutParamNames[0]] = System.DateTime.ParseExact(ParamValues[1].toString(), ParamValues[2].toString(), culture, System.Globalization.DateTimeStyles.AllowInnerWhite).ToString(ParamValues[0].toString());
                    }
                   
                }
            }
            catch (Exception er)
            {
                this.WriteError("时间转换时发生错误", er.Message);
                // After an error nothing is assigned to the first out variable, but execution
                // still reaches FirstOutput.
                isDateTime = false;
            }

            if (this.OutParamNames.Length > 1)
            {
                // The success flag is written only when the caller supplied a second out name, so
                // a caller without one cannot see a failure.
                Variables[OutParamNames[1]] = isDateTime;
            }

            this.FirstOutput();
            return true;
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "DateTime"; }
        }

        public override string Intro
        {
            get { return "时间函数"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }

    /// <summary>
    /// Subtracts the second date from the first and reports the span in one chosen unit, so the
    /// result is positive when the first date is later.
    /// </summary>
    public class DateDiff : CRPlugin
    {
        #region 接口实现
        public override string GetHelp
        {
            get
            {
                return "DateDiff(第一个时间,第二个时间,\"millisecond;second;minute;hour;day;year\",out 间隔时间);";
            }
        }

        public override string ExpressionReg
        {
            get
            {
                return "";
            }
        }

        protected override bool Process()
        {
            try
            {
                // Both inputs are turned into text and parsed with Convert.ToDateTime, so they
                // follow the current culture's date conventions.
                System.DateTime p1 = Convert.ToDateTime(ParamValues[0].toString());
                System.DateTime p2 = Convert.ToDateTime(ParamValues[1].toString());

                TimeSpan ts = p1 - p2;

                string type = ParamValues[2].toString();
                switch (type)
                {
                    case "millisecond":
                        // Convert.ToInt64 rounds a double to the nearest integer and sends exact
                        // halves to the even neighbour, so 90 seconds in minutes (1.5) gives 2,
                        // and 150 seconds (2.5) also gives 2.
                        Variables[OutParamNames[0]] = Convert.ToInt64(ts.TotalMilliseconds);
                        break;
                    case "second":
                        Variables[OutParamNames[0]] = Convert.ToInt64(ts.TotalSeconds);
                        break;
                    case "minute":
                        Variables[OutParamNames[0]] = Convert.ToInt64(ts.TotalMinutes);
                        break;
                    case "hour":
                        Variables[OutParamNames[0]] = Convert.ToInt64(ts.TotalHours);
                        break;
                    case "day":
                        Variables[OutParamNames[0]] = Convert.ToInt64(ts.TotalDays);
                        break;
                    case "year":
                        // The year case approximates the calendar with 365-day years and 30-day
                        // months, and its result is text rather than a number.
                        long day = Convert.ToInt64(ts.TotalDays);
                        long years = day / 365;
                        long month = (day - (years * 365)) / 30;
                        // Worked example: 400 days gives years 1, month (400-365)/30 = 1 and days
                        // 400-30-365 = 5, so "1年1月5日"; a negative span of -400 days gives -1, -1
                        // and -5, because integer division truncates toward zero.
                        long days = day -(30 * month)-(years * 365);
                        Variables[OutParamNames[0]] = years + "年" + month + "月" + days + "日";
                        break;
                }
             
                this.FirstOutput();        
                return true;
            }   
            catch(Exception er)
            {
                // A parse failure on either date, or an overflow in Convert.ToInt64, ends here
                // with no output assigned.
                this.WriteError("DateDiff语句发生错误",er.Message);
                return false;
            }
        }

        public override bool Check()
        {
            return true;
        }

        public override string PluginName
        {
            get { return "DateDiff"; }
        }

        public override string Intro
        {
            get { return "得到两时间间隔(支持输出毫秒、秒、分、小时、日、年)"; }
        }

        public override string ShowConfigDialog(string[] InputElement, string m_CommandLine)
        {
            return null;
        }

        public override void StopChild()
        {
            
        }
        #endregion
    }
}
