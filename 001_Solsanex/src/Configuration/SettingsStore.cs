using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using MimeDecoding;
using Mime.Headers;
using Resources3;

namespace Configuration
{

	/// <summary>
	/// Заголовок с основным значением и набором параметров
	/// </summary>
	[Serializable()]
	internal class SettingsStore : MimeHeader
	{
		public SettingsStore()
			: base(GetResource(26996))
		{
		}

		/// <summary>
		/// Разбор значения заголовка
		/// </summary>
		/// <param name="value">Строка, содержащая значение заголовка</param>
		public override void OnValueSet(string value)
		{
			EncodedValue = MimeParser.ExtractComment(ref value);
			value = MimeParser.UnquoteHeaderValue(value);

			//Первая часть - основное значение, остальные - параметры
			string[] parts = value.Trim().Split(GetResource(27038).ToCharArray());
			// The part before the first separator is the main value; an input with no separator
			// leaves no parameters.
			currentValue = parts[0];
			settings = new StringDictionary();

			int separator;
			string name, val;
			// Parts without the name/value separator are skipped; a repeated name makes
			// StringDictionary.Add throw.
			for (int i = 1; i < parts.Length; i++)
			{
				// Only the first separator splits, so the value may itself contain it.
				separator = parts[i].IndexOf(GetResource(27044));
				if (separator > -1)
				{
					name = parts[i].Substring(0, separator).Trim();//Имя
					val = parts[i].Substring(separator + 1).Trim();//Значение
					settings.Add(name, val);
				}
			}
		}

		/// <summary>
		/// Получить, установить параметр заголовка
		/// </summary>
		public string Setting
		{
			get
			{
				// Reads the dictionary filled by parsing, while the setter goes through
				// AddParameter, so a value set here is not returned until the header is parsed
				// again.
				return settings[GetResource(27050)];
			}
			set
			{
				AddParameter(GetResource(27050), value);
			}
		}

		/// <summary>
		/// Получить, установить основное значение
		/// </summary>
		public string CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{
				currentValue = value;
			}
		}

		/// <summary>
		/// Основное значение в виде флага
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// Compares under the current thread culture, so the result can differ between
				// cultures; throws if no value was ever set.
				return currentValue.ToLower(Thread.CurrentThread.CurrentCulture) == GetResource(27070);
			}
			set
			{
				if (value)
					currentValue = GetResource(27094);
				else
					currentValue = GetResource(27118);
			}
		}

		/// <summary>
		/// Строковое представление заголовка вместе с параметрами
		/// </summary>
		/// <returns>Строковое представление</returns>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Name);
			builder.Append(GetResource(27134));
			builder.Append(currentValue);

			// Parameters, not the parsed dictionary, decides whether the parameter part is
			// written.
			if (Parameters.Count > 0)
			{
				builder.Append(GetResource(27142));
				builder.Append(GetResource(27150));
				builder.Append(FormatParameters());
			}

			return builder.ToString();
		}

		internal static string GetResource(int id)
		{
			return StringTable.GetString(id);
		}

		string currentValue;

		StringDictionary settings;

	}
}
