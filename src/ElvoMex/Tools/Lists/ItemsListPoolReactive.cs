using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using UnityEngine;

namespace org.ElvoMex.Tools.Lists
{
	public interface IPoolableItem<T>
	{
		GameObject GameObject { get; }
		void SetData(T data, int index);
	}

	/// <summary>
	/// A pooled list that redraws whenever its model field changes.
	/// </summary>
	public abstract class ItemsListPoolReactive<TItem, TData> : ObjectPool<TItem> where TItem : MonoBehaviour, IPoolableItem<TData>
	{
		protected abstract string Field { get; }

		protected ItemsListPoolReactive()
		{
			AddStart(() => Model.EventManager.Bind(Constants.OnChanged(Field), UpdateList));
			AddDestroy(() => Model.EventManager.UnBind(Constants.OnChanged(Field), UpdateList));
			// After the pool has hidden its prewarmed items.
			AddOne(UpdateList, 0.1f);
		}

		protected abstract void UpdateList();

		protected void RefreshList(List<TData> data)
		{
			ResetPool();
			for (int i = 0; i < data.Count; i++)
				GetItem().SetData(data[i], i);
		}
	}
}
