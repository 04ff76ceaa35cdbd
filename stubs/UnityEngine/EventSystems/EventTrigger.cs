// Stand-in for the Unity engine's EventTrigger: a list of event types, each with the callback that the editor wires; it answers pointer down and up.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4
	}

	/// <summary>
	/// Only pointer down and up are answered, so PointerEnter, PointerExit and PointerClick entries
	/// never run. Unity's EventTrigger handles every entry type.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerEnter;

			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates = new List<Entry>();

		public List<Entry> triggers
		{
			get { return m_Delegates; }
			set { m_Delegates = value; }
		}

		private void Execute(EventTriggerType _id, BaseEventData _eventData)
		{
			foreach (Entry entry in m_Delegates)
			{
				if (entry.eventID == _id && entry.callback != null)
				{
					entry.callback.Invoke(_eventData);
				}
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerDown, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerUp, eventData);
		}
	}
}
