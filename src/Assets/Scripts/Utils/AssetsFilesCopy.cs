using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Utils.IO
{
    /**
     * Copy des assets directement dans *persistent storage*.
     * Utile pour les resources non compressees (image .png, .jpg, ...)
     * Il est préférable de les mapper dans le persitent storage pour que les
     * composants Unity sachent les utiliser.
     */
    public class AssetsFilesCopy
    {
        public LinkedLoads linkedCopies;
        
        /// <summary>
        /// Builds the copy queue only; nothing is loaded until Start is called.
        /// </summary>
        public AssetsFilesCopy(IEnumerable<FileCopy> fileNames,
            bool overrideAssets = false,
            Action<int, UnityStreaming> endOfCurrentLoadCB = null,
            Action EndOfCopiesCB = null)
        {
            Queue<UnityStreaming> fileQueue = new Queue<UnityStreaming>();
            foreach (FileCopy fileinfo in fileNames)
            {
                string fileName = Path.GetFileName(fileinfo.source);
                string path = fileinfo.source;
                // Only the source's file name is kept; the folder comes from dest.
                string destin = Path.Combine(fileinfo.dest, fileName);
                // Existing files are skipped unless overrideAssets is set; only queued files count
                // as progress steps.
                if (overrideAssets || !File.Exists(destin))
                {
                    LoadByteFile file = new LoadByteFile(path, (us) =>
                    {
                        // Created at write time, since the destination folder may have been
                        // deleted before the copy began.
                        string dir = Path.GetDirectoryName(destin);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        File.WriteAllBytes(destin, ((LoadByteFile) us).fileContent);
                    }); 
                    fileQueue.Enqueue(file);
                }
            }
            linkedCopies = new LinkedLoads(fileQueue, endOfCurrentLoadCB, EndOfCopiesCB);            
        }

        /// <summary>
        /// Builds and starts in one call; no instance is returned to follow progress.
        /// </summary>
        public static void Start(IEnumerable<FileCopy> fileNames,
        bool overrideAssets = false,
        Action<int, UnityStreaming> endOfCurrentLoadCB = null,
        Action EndOfCopiesCB = null)
        {
            AssetsFilesCopy afc = new AssetsFilesCopy(fileNames, overrideAssets, endOfCurrentLoadCB, EndOfCopiesCB);
            afc.Start();
        }

        public void Start(Action EndOfCopiesCB = null)
        {
            // Guard for an instance whose queue was never built.
            if(linkedCopies != null)
            {
                linkedCopies.Start(EndOfCopiesCB);
            }
        }

        public class FileCopy
        {
            public string source { get; set; }
            public string dest { get; set; }
        }
    }
}
