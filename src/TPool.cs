/*
 * Object pool backed by a stack. The constructor fills it with maxPoolCount objects, made by the
 * factory or by new T() when no factory is given. Pop hands out an object and grows the pool by
 * increamentCount objects whenever it is empty; Push returns an object. Objects are not reset on
 * Pop or Push, so callers must clear their own state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TPool<T> where T : class, new()
{
    public delegate T Func();

    protected Stack<T> _pool;
    protected Func _fnCreateObject = null;

    public TPool(int maxPoolCount, Func fnCreateObject = null)
    {
        if (maxPoolCount <= 0) {
            return;
        }

        _pool = new Stack<T>(maxPoolCount);
        _fnCreateObject = fnCreateObject;
        // By default an empty Pop allocates one object; raising this value allocates in larger
        // batches.
        increamentCount = 1;
        Allocate(maxPoolCount);
    }

    public int increamentCount { get; set; }

    protected void Allocate(int incCount)
    {
        for (int i = 0; i < incCount; ++i) {
            if (_fnCreateObject != null) {
                _pool.Push(_fnCreateObject());
            } else {
                _pool.Push(new T());
            }
        }
    }

    public T Pop()
    {
        if (_pool.Count <= 0) {
            Allocate(increamentCount);
        }

        return _pool.Pop();
    }

    public void Push(T entity)
    {
        // Only in debug builds is an object already in the pool detected and ignored, at the cost
        // of scanning the whole stack.
        if (Debug.isDebugBuild)
        {
            foreach (T t in _pool)
            {
                if (t == null)
                {
                    continue;
                }

                if (t == entity)
                {
                    return;
                }
            }
        }

        _pool.Push(entity);
    }

    public void Clear()
    {
        _pool.Clear();
    }
}
