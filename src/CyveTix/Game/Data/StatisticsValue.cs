/*
 * Holds one statistic's numbers in a five-slot double array indexed by StatTimeframe, plus a list
 * of string key/value tags. The Report overloads look up the statistic's settings with
 * GameStatistics.GetStatisticsData(Id) and update the lifetime, session, best and worst slots
 * according to its Sort rule. A reported value equal to the DefaultValue slot is ignored. GetValue
 * sums the children when there are any, and ToValue formats either that value or a calculation
 * over two other statistics found through Owner. Values, Childs, Parent and Owner are
 * NonSerialized, so only Id and Keys are kept by serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace CyveTix.Game.Data
{
	[Serializable]
	public class StatisticsValue
	{		
		[NonSerialized] public StatisticsValue Parent;
		/// <summary>
		/// Used only by Find. While it is null, every calculated statistic in ToValue resolves no
		/// operands and shows "Err".
		/// </summary>
		[NonSerialized] public IStatisticsValueFinder Owner;
		public string Id = string.Empty;
		
		/// <summary>
		/// Indexed by casting StatTimeframe to int. It is not serialized, so it holds only what
		/// Report, Reset or other code has written since construction.
		/// </summary>
		[NonSerialized] public double[] Values = new double[5];			
		/// <summary>
		/// When this list is non-empty, GetValue ignores this object's own Values and returns the
		/// sum of the children instead.
		/// </summary>
		[NonSerialized] public List<StatisticsValue> Childs = new List<StatisticsValue>();
		
		/// <summary>
		/// Lookups are linear, and the first entry with a matching key wins, so duplicate keys
		/// after the first are never read.
		/// </summary>
		[SerializeField] public List<KeyValuePair> Keys = new List<KeyValuePair>();
		
		public StatisticsValue()
		{
			
		}
		
		/// <summary>
		/// Compares keys with ordinal string equality. A null or empty key returns false without
		/// scanning.
		/// </summary>
		public bool HasKey(string key)
		{
			if (!string.IsNullOrEmpty(key))
			{
				foreach(var Key in Keys)
				{
					if (string.Equals(Key.Key, key))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the first matching Value. A missing key, or a null or empty one, returns
		/// string.Empty, so a missing key looks the same as a key whose value is empty.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if (!string.IsNullOrEmpty(key))
				{
					foreach(var Key in Keys)
					{
						if (string.Equals(Key.Key, key))
						{
							return Key.Value;
						}
					}
				}
				
				return string.Empty;
			}
		}		
				
		public StatisticsValue Find(string id)
		{
			return Owner != null ? Owner.Find(id) : null;
		}		
				
		/// <summary>
		/// Copies the DefaultValue slot into the four tracked slots. The DefaultValue slot itself
		/// is never changed here.
		/// </summary>
		public void Reset()
		{			
			Values[(int)StatTimeframe.ThisLifetime] = Values[(int)StatTimeframe.DefaultValue];
			Values[(int)StatTimeframe.ThisSession] = Values[(int)StatTimeframe.DefaultValue];
			Values[(int)StatTimeframe.ThisSessionBest] = Values[(int)StatTimeframe.DefaultValue];
			Values[(int)StatTimeframe.ThisSessionWorst] = Values[(int)StatTimeframe.DefaultValue];
		}
		
		/// <summary>
		/// Example with HighToLow, a default of 0 and all slots at 0: reporting 5 sets Best and
		/// Worst to 5, because Lifetime still equals Default. Reporting 3 next keeps Best at 5,
		/// sets Worst to 3, and sets Lifetime and Session to 3.
		/// </summary>
		public void Report(double value)
		{
			var Lifetime = Convert.ToDouble(Values[(int)StatTimeframe.ThisLifetime]);
			var Session = Convert.ToDouble(Values[(int)StatTimeframe.ThisSession]);
			var Best = Convert.ToDouble(Values[(int)StatTimeframe.ThisSessionBest]);
			var Worst = Convert.ToDouble(Values[(int)StatTimeframe.ThisSessionWorst]);
			var Default = Convert.ToDouble(Values[(int)StatTimeframe.DefaultValue]);

			// Data.Sort decides which branch runs. A Sort value outside the four cases falls
			// through, and the slots are written back unchanged.
			var Data = GameStatistics.GetStatisticsData(Id);
						
			switch(Data.Sort)
			{
				case ValueSort.AlwaysReplace:
					// A value equal to the default is skipped in every branch, so reporting the
					// default can never change a statistic.
					if (!Equals(value, Default))
					{
						Lifetime = value;
						Session = value;
						Best = value;
						Worst = value;
					}
					break;
				
				case ValueSort.HighToLow:
					if (!Equals(value, Default))
					{
						// The test Lifetime == Default treats a statistic still at its default as
						// having no history. The first real report therefore seeds both Best and
						// Worst.
						if (value > Best || Lifetime == Default)
						Best = value;
						
						if (value < Worst || Lifetime == Default)
						Worst = value;
						
						Lifetime = value;
						Session = value;
						
					}
					break;
				
				case ValueSort.LowToHigh:
					if (!Equals(value, Default))
					{
						// Lower is better here, so Best keeps the minimum and Worst keeps the
						// maximum.
						if (value < Best || Lifetime == Default)
						Best = value;
						
						if (value > Worst || Lifetime == Default)
						Worst = value;

						Lifetime = value;
						Session = value;
					}
					break;
				
				case ValueSort.Additive:			
					if (!Equals(value, Default))
					{
						// Lifetime accumulates, while Session, Best and Worst hold only the latest
						// report. Example: with Lifetime 10, reporting 4 gives Lifetime 14 and
						// Session 4.
						Lifetime += value;
						Session = value;
						Best = value;
						Worst = value;
					}
					break;
			}	
			
			Values[(int)StatTimeframe.ThisLifetime] = Lifetime;
			Values[(int)StatTimeframe.ThisSession] = Session;
			Values[(int)StatTimeframe.ThisSessionBest] = Best;
			Values[(int)StatTimeframe.ThisSessionWorst] = Worst;
		}
		
		/// <summary>
		/// Applies the same rules as the double overload. The long value is promoted to double in
		/// comparisons and in the += step.
		/// </summary>
		public void Report(long value)
		{
			var Lifetime = Values[(int)StatTimeframe.ThisLifetime];
			var Session = Values[(int)StatTimeframe.ThisSession];
			var Best = Values[(int)StatTimeframe.ThisSessionBest];
			var Worst = Values[(int)StatTimeframe.ThisSessionWorst];
			var Default = Values[(int)StatTimeframe.DefaultValue];

			var Data = GameStatistics.GetStatisticsData(Id);
						
			switch(Data.Sort)
			{
				case ValueSort.AlwaysReplace:
					// The cast is needed because Equals(object, object) with a boxed long and a
					// boxed double is always false, so the default check would never skip
					// anything.
					if (!Equals((double)value, Default))
					{
						Lifetime = value;
						Session = value;
						Best = value;
						Worst = value;
					}
					break;
				
				case ValueSort.HighToLow:
					if (!Equals((double)value, Default))
					{
						if (value > Best || Lifetime == Default)
						Best = value;
						
						if (value < Worst || Lifetime == Default)
						Worst = value;
						
						Lifetime = value;
						Session = value;
					}
					break;
				
				case ValueSort.LowToHigh:
					if (!Equals((double)value, Default))
					{
						if (value < Best || Lifetime == Default)
						Best = value;
						
						if (value > Worst || Lifetime == Default)
						Worst = value;

						Lifetime = value;
						Session = value;
					}
					break;
				
				case ValueSort.Additive:			
					if (!Equals((double)value, Default))
					{
						Lifetime += value;
						Session = value;
						Best = value;
						Worst = value;
					}
					break;
			}	
			
			Values[(int)StatTimeframe.ThisLifetime] = Convert.ToDouble(Lifetime);
			Values[(int)StatTimeframe.ThisSession] = Convert.ToDouble(Session);
			Values[(int)StatTimeframe.ThisSessionBest] = Convert.ToDouble(Best);
			Values[(int)StatTimeframe.ThisSessionWorst] = Convert.ToDouble(Worst);
		}
		
		/// <summary>
		/// Slots store seconds, and they are converted to TimeSpan and back through TotalSeconds.
		/// Unlike the other overloads, Session receives the previous Lifetime before Lifetime is
		/// replaced. Example with AlwaysReplace: Lifetime 30 s, report 25 s, giving Session 30 s
		/// and Lifetime 25 s.
		/// </summary>
		public void Report(TimeSpan value)
		{
			var Lifetime = TimeSpan.FromSeconds(Values[(int)StatTimeframe.ThisLifetime]);
			var Session = TimeSpan.FromSeconds(Values[(int)StatTimeframe.ThisSession]);
			var Best = TimeSpan.FromSeconds(Values[(int)StatTimeframe.ThisSessionBest]);
			var Worst = TimeSpan.FromSeconds(Values[(int)StatTimeframe.ThisSessionWorst]);
			var Default = TimeSpan.FromSeconds(Values[(int)StatTimeframe.DefaultValue]);

			var Data = GameStatistics.GetStatisticsData(Id);
					
			switch(Data.Sort)
			{
				case ValueSort.AlwaysReplace:
					if (!Equals(value, Default))
					{
						Session = Lifetime;
						Lifetime = value;
						Best = value;
						Worst = value;
					}
					break;
								
				case ValueSort.HighToLow:
					if (!Equals(value, Default))
					{
						if (value > Best || Lifetime == Default)
						Best = value;
						
						if (value < Worst || Lifetime == Default)
						Worst = value;
						
						Session = Lifetime;
						Lifetime = value;
					}
					break;
												
				case ValueSort.LowToHigh:
					if (!Equals(value, Default))
					{
						if (value < Best || Lifetime == Default)
						Best = value;
						
						if (value > Worst || Lifetime == Default)
						Worst = value;
						
						Session = Lifetime;
						Lifetime = value;
					}
					break;
																
				case ValueSort.Additive:			
					if (!Equals(value, Default))
					{
						Session = Lifetime;
						// Session keeps the previous total, and Lifetime becomes the new running
						// total.
						Lifetime += value;
						Best = value;
						Worst = value;
					}
					break;
			}
			
			Values[(int)StatTimeframe.ThisLifetime] = Lifetime.TotalSeconds;
			Values[(int)StatTimeframe.ThisSession] = Session.TotalSeconds;
			Values[(int)StatTimeframe.ThisSessionBest] = Best.TotalSeconds;
			Values[(int)StatTimeframe.ThisSessionWorst] = Worst.TotalSeconds;
		}
		
		/// <summary>
		/// Substitutes tokens in order: days, hours, minutes, seconds, then hundredths. A doubled
		/// letter gives the part within its unit, two-digit padded for hh, mm, ss and tt. A single
		/// letter gives the floored total in that unit. Example, 3725 s: "hh:mm:ss" gives
		/// "01:02:05", and "m:ss" gives "62:05". The checks read the original format, so these
		/// letters are replaced even inside literal text.
		/// </summary>
		private string FormatTimeSpan(TimeSpan time, string format)
		{
			var Value = format;
			                        
			if (format.Contains("dd"))
			{
				Value = Value.Replace("dd", time.Days.ToString());
			}
			else				
			if (format.Contains("d"))
			{
				Value = Value.Replace("d", Mathf.FloorToInt((float)time.TotalDays).ToString());
			}
					
			if (format.Contains("hh"))
			{
				Value = Value.Replace("hh", time.Hours.ToString("00"));
			}
			else
			if (format.Contains("h"))
			{
				Value = Value.Replace("h", Mathf.FloorToInt((float)time.TotalHours).ToString());
			}
			
			if (format.Contains("mm"))
			{
				Value = Value.Replace("mm", time.Minutes.ToString("00"));
			}
			else
			if (format.Contains("m"))
			{
				Value = Value.Replace("m", Mathf.FloorToInt((float)time.TotalMinutes).ToString());
			}
						
			if (format.Contains("ss"))
			{
				Value = Value.Replace("ss", time.Seconds.ToString("00"));
			}
			else
			if (format.Contains("s"))
			{
				Value = Value.Replace("s", Mathf.FloorToInt((float)time.TotalSeconds).ToString());
			}

			if (format.Contains("tt"))
			{
				// Milliseconds / 10 gives hundredths of a second. Example: 470 ms becomes 47.
				var MS = time.Milliseconds / 10;
				Value = Value.Replace("tt", MS.ToString("00"));
			}
			else
			if (format.Contains("t"))
			{
				var MS = time.Milliseconds / 10;
				Value = Value.Replace("t", MS.ToString());
			}
			
			return Value;
		}		
		
		/// <summary>
		/// Returns 0 when no settings exist for Id. Otherwise a leaf returns its own slot, and a
		/// parent recursively adds each child's value at the same index. An empty array is replaced
		/// with a fresh five-slot one before reading.
		/// </summary>
		public double GetValue(int index)
		{
			var Data = GameStatistics.GetStatisticsData(Id);
			
			if (Data != null)
			{
				if (Childs.Count == 0)
				{
					if (Values.Length == 0)
					{
						Values = new double[5];
					}
					
					return Values[index];
				}
				
				double Value = 0;
				
				foreach(var Child in Childs)
				{
					Value += Child.GetValue(index);
				}
				
				return Value;
			}
			
			return 0;
		}
		
		public double GetDoubleValue()
		{
			return Convert.ToDouble(GetValue((int)StatTimeframe.ThisLifetime));
		}
						
		/// <summary>
		/// Division and Percentage return 0 instead of dividing when b is 0 or negative. Percentage
		/// is clamped to 0–100: for example, a=3, b=4 gives 75, and a=5, b=4 gives 125, which is
		/// clamped to 100. Any other type, including None, returns a unchanged.
		/// </summary>
		public double Calculate(ValueCalculation type, double a, double b)
		{
			switch(type)
			{
				case ValueCalculation.Addition:
					return a + b;

				case ValueCalculation.Division:
					return b > 0 ? a / b : 0;
						
				case ValueCalculation.Multiplication:
					return a * b;
					
				case ValueCalculation.Percentage:
					return b > 0 ? Mathf.Clamp((float)(a * 100 / b), 0, 100) : 0;
															
				case ValueCalculation.Subraction:
					return a - b;			
			}
			
			return a;
		}
		
		/// <summary>
		/// With no format, a Double uses "F0" (no decimals), a Time uses TimeSpan's default text,
		/// and an Integer is rounded by Convert.ToInt64, which rounds halves to even (2.5 becomes
		/// 2). An unhandled type yields an empty string.
		/// </summary>
		public string ConvertToValue(ValueType type, double value, string format)
		{
			string Value = string.Empty;
			
			switch(type)
			{
				case ValueType.Double:
					Value = string.IsNullOrEmpty(format) ? value.ToString("F0") : value.ToString(format);
					break;

				case ValueType.Time:
					var Time = TimeSpan.FromSeconds(value);	
					Value = string.IsNullOrEmpty(format) ? Time.ToString() : FormatTimeSpan(Time, format);
					break;

				case ValueType.Integer:
					var Int = Convert.ToInt64(value);					
					Value = string.IsNullOrEmpty(format) ? Int.ToString() : Int.ToString(format);
					break;
			}
			
			return Value;
		}
		
		/// <summary>
		/// Returns "Err" when the index is past the array, when no settings exist, or when either
		/// calculation operand cannot be found. A calculated statistic combines ElementA and
		/// ElementB read at the same timeframe index.
		/// </summary>
		public string ToValue(int index)
		{			
			string Value = "Err";
			
			if (index < Values.Length)
			{
				var Data = GameStatistics.GetStatisticsData(Id);
				
				if (Data != null)
				{
					if (Data.CalculationType == ValueCalculation.None)
					{
						Value = ConvertToValue(Data.ValueType, GetValue(index), Data.Format);
					}
					else
					{
						var A = Find(Data.ElementA);
						var B = Find(Data.ElementB);
						
						if (A != null && B != null)
						{	
							var Result = Calculate(Data.CalculationType, A.GetValue(index), B.GetValue(index));
							Value = ConvertToValue(Data.ValueType, Result, Data.Format);
						}
					}
				}
			}
			
			return Value;
		}
		
		public string ToValue()
		{
			return ToValue((int)StatTimeframe.ThisLifetime);
		}
		
		/// <summary>
		/// For time statistics the session slot holds the previous lifetime value; for the other
		/// overloads it holds the last reported value.
		/// </summary>
		public string ToLastValue()
		{
			return ToValue((int)StatTimeframe.ThisSession);
		}
		
		public string ToBestValue()
		{
			return ToValue((int)StatTimeframe.ThisSessionBest);
		}
		
		public string ToWorstValue()
		{
			return ToValue((int)StatTimeframe.ThisSessionWorst);
		}
		
		/// <summary>
		/// Copies only Id and the key names; key values are left unset. The copy has zeroed Values,
		/// no children and no Owner, so Find and calculated ToValue return nothing until Owner is
		/// assigned.
		/// </summary>
		public static StatisticsValue Duplicate(StatisticsValue a)
		{
			var Value = new StatisticsValue();
			
			Value.Id = a.Id;
			
			for(var Index = 0; Index < a.Keys.Count; ++Index)
			{
				Value.Keys.Add(new KeyValuePair{ Key = a.Keys[Index].Key });
			}
			
			return Value;
		}
		
		/// <summary>
		/// Prints the first four slots in array order, whatever timeframes they stand for.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[{0},{1},{2},{3}]", Values[0], Values[1], Values[2], Values[3]);
		}
	}
}
