using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.IO
{
    /**
     * Base of the loads that UnityConnector runs in its coroutines.
     */
    public abstract class UnityStreaming
    {
        protected Action<UnityStreaming> onLoaded;
        protected Action<UnityStreaming, string> onError;

        public abstract IEnumerator doLoad();

        public void start(Action<UnityStreaming> onLoaded, Action<UnityStreaming, string> onError)
        {
            this.onLoaded += onLoaded;
            this.onError += onError;
            UnityConnector.start(this);
        }
    }

    /**
     * Loads a file (file:// or http://) with WWW: its bytes in fileContent.
     */
    public class LoadByteFile : UnityStreaming
    {
        public string url;
        public byte[] fileContent;

        public LoadByteFile(string url) { this.url = url; }
        public LoadByteFile(string url, Action<UnityStreaming> onLoaded) { this.url = url; this.onLoaded = onLoaded; }

        public override IEnumerator doLoad()
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                if (onError != null) onError(this, www.error);
                else Debug.LogError(url + " : " + www.error);
            }
            else
            {
                fileContent = www.bytes;
                if (onLoaded != null) onLoaded(this);
            }
            www.Dispose();
        }
    }

    /**
     * Runs loads one after the other.
     */
    public class LinkedLoads
    {
        private Queue<UnityStreaming> loads;
        private Action<int, UnityStreaming> onEachLoaded;
        private Action onAllLoaded;
        public int totalStep;

        public LinkedLoads(Queue<UnityStreaming> loads, Action<int, UnityStreaming> onEachLoaded, Action onAllLoaded)
        {
            this.loads = loads;
            this.onEachLoaded = onEachLoaded;
            this.onAllLoaded = onAllLoaded;
            totalStep = loads.Count;
        }

        public void Start(Action onAllLoaded)
        {
            UnityConnector.doInCoroutine(run(onAllLoaded));
        }

        private IEnumerator run(Action onEnd)
        {
            int done = 0;
            while (loads.Count > 0)
            {
                UnityStreaming load = loads.Dequeue();
                yield return UnityConnector.doInCoroutine(load.doLoad());
                done++;
                if (onEachLoaded != null) onEachLoaded(done, load);
            }
            if (onAllLoaded != null) onAllLoaded();
            if (onEnd != null) onEnd();
        }
    }
}
