using System;
using System.Text;

namespace Power
{
	/// <summary>
	/// Formatting into a StringBuilder without boxing the arguments, so per-frame text makes no
	/// garbage. Like AppendFormat, "{n}" or "{n:format}" is replaced by argument n and "{{" and
	/// "}}" give single braces; the result is appended to what the builder already holds.
	/// </summary>
	public static class StringBuilderExtensions
	{
		public static StringBuilder ConcatFormat<A>(this StringBuilder builder, string format, A arg0)
		{
			return FormatInto(builder, format, arg0, 0, 0, 0, 1);
		}

		public static StringBuilder ConcatFormat<A, B>(this StringBuilder builder, string format, A arg0, B arg1)
		{
			return FormatInto(builder, format, arg0, arg1, 0, 0, 2);
		}

		public static StringBuilder ConcatFormat<A, B, C>(this StringBuilder builder, string format, A arg0, B arg1, C arg2)
		{
			return FormatInto(builder, format, arg0, arg1, arg2, 0, 3);
		}

		public static StringBuilder ConcatFormat<A, B, C, D>(this StringBuilder builder, string format, A arg0, B arg1, C arg2, D arg3)
		{
			return FormatInto(builder, format, arg0, arg1, arg2, arg3, 4);
		}

		private static StringBuilder FormatInto<A, B, C, D>(StringBuilder builder, string format, A arg0, B arg1, C arg2, D arg3, int argCount)
		{
			int i = 0;
			while (i < format.Length)
			{
				char ch = format[i];
				if ((ch == '{' || ch == '}') && i + 1 < format.Length && format[i + 1] == ch)
				{
					builder.Append(ch);
					i += 2;
				}
				else if (ch == '{')
				{
					int end = format.IndexOf('}', i + 1);
					if (end < 0)
						throw new FormatException("Unclosed '{' in format string: " + format);

					int index = 0, digitEnd = i + 1;
					while (digitEnd < end && char.IsDigit(format[digitEnd]))
					{
						index = index * 10 + (format[digitEnd] - '0');
						digitEnd++;
					}
					if (digitEnd == i + 1 || index >= argCount || (digitEnd < end && format[digitEnd] != ':'))
						throw new FormatException("Bad format item in: " + format);

					string itemFormat = digitEnd < end ? format.Substring(digitEnd + 1, end - digitEnd - 1) : null;
					switch (index)
					{
						case 0: AppendArg(builder, arg0, itemFormat); break;
						case 1: AppendArg(builder, arg1, itemFormat); break;
						case 2: AppendArg(builder, arg2, itemFormat); break;
						default: AppendArg(builder, arg3, itemFormat); break;
					}
					i = end + 1;
				}
				else
				{
					builder.Append(ch);
					i++;
				}
			}
			return builder;
		}

		/// <summary>
		/// The interpolation handler formats value types such as int and float straight into the
		/// builder, without boxing them or making a string.
		/// </summary>
		private static void AppendArg<T>(StringBuilder builder, T arg, string itemFormat)
		{
			StringBuilder.AppendInterpolatedStringHandler handler = new StringBuilder.AppendInterpolatedStringHandler(0, 1, builder);
			handler.AppendFormatted(arg, itemFormat);
			builder.Append(ref handler);
		}
	}
}
