/*
 * Holds one console line as an ordered list of colored text fragments. The AddText overloads
 * append a fragment and return the same instance, so calls can be chained.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Simple
{
	public class MessageObject : IEnumerable
	{
		List<TextObject> m_message;
		
		public MessageObject()
		{
			m_message = new List<TextObject>();
		}
		
		public MessageObject AddText(ref TextObject obj)
		{
			m_message.Add(obj);
			return this;
		}
		
		public MessageObject AddText(string text, Color color)
		{
			TextObject textObj = new TextObject(text, color);
			return AddText(ref textObj);
		}
		
		public MessageObject AddText(string text)
		{
			return AddText(text, Color.white);
		}
		
		public IEnumerator GetEnumerator()
		{
			// A message with no fragments still yields one empty TextObject, so it shows as a
			// blank row in the log.
			if(m_message.Count > 0)
			{
				foreach(TextObject obj in m_message)
				{
					yield return obj;
				}
				yield break;
			}
			else if(m_message.Count < 1)
			{
				yield return new TextObject("");
			}
		}
	}
}
