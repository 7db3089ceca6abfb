using System;
using Mime.Headers;
using Resources3;

namespace Captions
{

	/// <summary>
	/// Заголовок с подписью
	/// </summary>
	[Serializable()]
	internal class CaptionedItem : MimeHeader
	{
		public CaptionedItem()
			: base(GetResource(26846))
		{
		}

		public CaptionedItem(string caption)
			: this()
		{
			SetValue(caption);
		}

		/// <summary>
		/// Получить, установить подпись
		/// </summary>
		public string Caption { get; set; }

		public override void OnValueSet(string value)
		{
			// The raw value is kept as the caption without any parsing.
			this.Caption = value;
		}

		/// <summary>
		/// Строковое представление (имя и подпись)
		/// </summary>
		public override string ToString()
		{
			// The resource string is the format, with the name as argument 0 and the caption as
			// argument 1.
			return string.Format(GetResource(27160), Name, Caption);
		}

		/// <summary>
		/// Получить, установить значение заголовка
		/// </summary>
		public string Title
		{
			get
			{
				return Value;
			}
			set
			{
				SetValue(value);
			}
		}

		internal static string GetResource(int id)
		{
			return StringTable.GetString(id);
		}

	}
}
