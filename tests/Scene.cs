using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine and GameManager are global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, clean saves and a clean log, as a level loads.
/// </summary>
public abstract class Scene : IDisposable
{
    protected readonly List<string> log = new List<string>();

    protected Scene()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        log.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
    }

    protected static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }
}
