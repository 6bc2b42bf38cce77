// Stand-in for the Stan's Assets common code (SA.Pattern singleton, SA_StatusBar): a lazily made component singleton and a status line that prints.
using System;
using UnityEngine;

namespace SA.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    _instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }
    }
}

public static class SA_StatusBar
{
    public static string text
    {
        set { Console.WriteLine("[SA_StatusBar] " + value); }
    }
}
