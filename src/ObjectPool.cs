/*
 * Keeps a list of prefab instances under a parent and hands out an inactive one before creating
 * more. The constructor registers AwakeThis to prebuild sizeStart items and StartThis to
 * deactivate them all. Any later GetItem reuses these items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using UnityEngine;

public abstract class ObjectPool<T> : MonoBehaviourTool where T : MonoBehaviour {
    public T prefab;
    public int sizeStart;
    public Transform parent;

    private List<T> _items = new List<T>();

    public ObjectPool() {
        AddAwake(new Action[] {AwakeThis});
        AddOne(StartThis, 0.05f, "");
    }

    private void AwakeThis() {
        Init();
    }

    protected void Init() {
        // A new list replaces the old one, so a second Init keeps no reference to earlier
        // instances but does not destroy them.
        _items = new List<T>();
        for (int i = 0; i < sizeStart; i++) {
            CreateNewItem();
        }
    }

    protected void StartThis() {
        _items.ForEach(t => t.gameObject.SetActive(false));
    }

    private T CreateNewItem() {
        var item = Instantiate(prefab, parent);
        item.gameObject.SetActive(true);
        _items.Add(item);
        return item;
    }

    public T GetItem() {
        // The first inactive item is reused, so the pool grows only when every item is active.
        var item = _items.FirstOrDefault(i => !i.gameObject.activeSelf);
        if (item is null) {
            item = CreateNewItem();
        }

        item.gameObject.SetActive(true);
        return item;
    }

    public int CountActive() {
        return _items.Count(t => t.gameObject.activeSelf);
    }

    public void ResetPool() {
        _items.ForEach(t => t.gameObject.SetActive(false));
    }

    /// <summary>
    /// This is the live list, so callers see later additions.
    /// </summary>
    public List<T> GetListAll() {
        return _items;
    }
}
