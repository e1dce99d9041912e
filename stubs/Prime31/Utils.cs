// Stand-in for the Prime31 plug-ins: their helper that logs a decoded JSON object.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object _obj)
		{
			StringBuilder text = new StringBuilder();
			append(text, _obj);
			Debug.Log(text.ToString());
		}

		private static void append(StringBuilder _text, object _obj)
		{
			IDictionary dictionary = _obj as IDictionary;
			IList list = _obj as IList;
			if (dictionary != null)
			{
				_text.Append("{ ");
				foreach (DictionaryEntry entry in dictionary)
				{
					_text.Append(entry.Key).Append(": ");
					append(_text, entry.Value);
					_text.Append(", ");
				}
				_text.Append("}");
			}
			else if (list != null)
			{
				_text.Append("[ ");
				foreach (object item in list)
				{
					append(_text, item);
					_text.Append(", ");
				}
				_text.Append("]");
			}
			else
			{
				_text.Append(_obj == null ? "null" : _obj.ToString());
			}
		}
	}
}
