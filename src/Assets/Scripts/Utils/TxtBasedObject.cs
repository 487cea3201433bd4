/*
 * Three abstract bases share one pattern: raw text sits in a public serializable field, subclasses
 * parse it in their read method and produce it in their write method, and reloadBase parses again
 * only when the text is non-empty.
 */
using System;
using UnityEngine;

namespace Utils.IO
{
    [Serializable]
    public abstract class TxtBased
    {
        public string txtInfos;
        
        public abstract string write();
        protected abstract void read(string txtInfos);
        protected TxtBased() { }
        /// <summary>
        /// read runs from this base constructor, before the subclass constructor body, so overrides
        /// cannot rely on state that body sets.
        /// </summary>
        protected TxtBased(string txt) { txtInfos = txt; reloadBase(); }
        /// <summary>
        /// Public, so callers can parse again after changing txtInfos; null or empty text leaves
        /// the object untouched.
        /// </summary>
        public void reloadBase()
        {
            if(txtInfos != null && txtInfos != string.Empty)
            {
                read(txtInfos);
            }
        }
    }

    [Serializable]
    public abstract class TxtFileBased
    {
        public string txtContent;
        public abstract string writeText();
        protected abstract void readText(string textContent);
        protected TxtFileBased() { }
        protected TxtFileBased(string txtFileContent) { txtContent = txtFileContent; reloadBase(); }
        
        public void reloadBase()
        {
            if(txtContent != null && txtContent.Length > 0)
            {
                readText(txtContent);
            }
        }
    }

    [Serializable]
    public abstract class TxtLineBased
    {
        public string lineInfos;
        public abstract string writeLine();
        protected abstract void readLine(string lineInfos);
        protected TxtLineBased() { }
        protected TxtLineBased(string line) { lineInfos = line; reloadBase(); }
        
        public void reloadBase()
        {
            if(lineInfos != null && lineInfos != string.Empty)
            {
                readLine(lineInfos);
            }
        }
    }
}
