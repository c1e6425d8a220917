/*
 * Caches image dictionaries fetched from the current window item's ViewMeasurement and tracks
 * which key each consumer, identified by an integer key code, is currently using.
 * GetImageDictionary loads an entry on a miss and stores it. UpdateImageCacheKey records a
 * consumer's new key and, when the old key differs in more than ZIndex, evicts the matching
 * entries unless another consumer still uses them. ClearImageCache() empties everything and
 * ClearImageCache(int) drops one consumer. Changes to the two dictionaries are made under
 * access_lock_object, and evicted dictionaries are released through
 * MeasurementDataProvider.DisposeImageDic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class SimpleImageCache
    {
        /// <summary>
        /// The values here are the keys still in use; ClearImageCache_Main checks them before it
        /// evicts anything.
        /// </summary>
        Dictionary<int, ImageCacheKey> useImageKeyDictionary = new Dictionary<int, ImageCacheKey>(); // cacheKeyCode / cachekey
        /// <summary>
        /// Keyed by ImageCacheKey under its own equality; eviction groups entries with
        /// EqualsWithoutZIndex instead.
        /// </summary>
        Dictionary<ImageCacheKey, Dictionary<int, ImageData>> imageDictionaryCache = new Dictionary<ImageCacheKey, Dictionary<int, ImageData>>();
        object access_lock_object = new object();
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        public SimpleImageCache()
        {
        }

        #region Get
        public Dictionary<int, ImageData> GetImageDictionary(ImageCacheKey key)
        {
            Dictionary<int, ImageData> result = null;

            lock (access_lock_object)
            {
                // A hit returns the cached dictionary itself, which stays owned by the cache and
                // is disposed by the cache when it is evicted or cleared.
                if (imageDictionaryCache.ContainsKey(key))
                {
                    result = imageDictionaryCache[key];
                }
                else
                {
                    // With a binning factor above 1 the provider gets null instead of
                    // key.ResizeImage; for 1 or less it gets the key's ResizeImage.
                    if (key.BinningFactor > 1)
                    {
                        result = this.WindowItemProvider.ViewMeasurement.GetImageDic(key.Column, key.Row, key.Field, key.TimePoint, key.ZIndex, null, false);
                    }
                    else
                    {
                        result = this.WindowItemProvider.ViewMeasurement.GetImageDic(key.Column, key.Row, key.Field, key.TimePoint, key.ZIndex, key.ResizeImage, false);
                    }

                    if (imageDictionaryCache.ContainsKey(key))
                    {
                        PFAnalysis.Provider.MeasurementDataProvider.DisposeImageDic(imageDictionaryCache[key]);
                    }
                    //追加
                    imageDictionaryCache[key] = result;

                }
            }

            return result;
        }


        //エグゼキュート画面を再度表示した場合にClear処理が必要
        public void ClearImageCache()
        {
            // Disposes every cached dictionary and forgets all consumer keys, so the next
            // GetImageDictionary for any key loads it again from the provider.
            lock (access_lock_object)
            {
                if (useImageKeyDictionary != null)
                {
                    useImageKeyDictionary.Clear();
                }

                if (imageDictionaryCache != null)
                {
                    foreach (var item in imageDictionaryCache)
                    {
                        PFAnalysis.Provider.MeasurementDataProvider.DisposeImageDic(item.Value);
                    }

                    imageDictionaryCache.Clear();
                }
            }
        }

        #endregion Get

        #region Clear
        public void ClearImageCache(int keyCode)
        {
            if (imageDictionaryCache == null)
            {
                return;
            }

            lock (access_lock_object)
            {
                // The consumer is removed first so that ClearImageCache_Main sees only the
                // remaining consumers when it decides whether the old key is still in use.
                if (useImageKeyDictionary.ContainsKey(keyCode))
                {
                    var key = useImageKeyDictionary[keyCode];
                    useImageKeyDictionary.Remove(keyCode);

                    if (key != null)
                    {
                        ClearImageCache_Main(key);
                    }
                }
            }
        }

        public void UpdateImageCacheKey(int keyCode, ImageCacheKey key)
        {

            // A null key, or one whose IsEnableKey is false, leaves the consumer's registration as
            // it was.
            if (key == null || key.IsEnableKey == false)
            {
                return;
            }

            lock (access_lock_object)
            {
                ImageCacheKey removeTargetKey = null;


                if (useImageKeyDictionary.ContainsKey(keyCode))
                {
                    var hungKey = useImageKeyDictionary[keyCode];

                    if (hungKey != null)
                    {
                        // When EqualsWithoutZIndex reports a match, neither the stored key nor the
                        // cache changes; otherwise the new key is stored and the old one is queued
                        // for eviction.
                        if (!hungKey.EqualsWithoutZIndex(key))
                        {
                            useImageKeyDictionary[keyCode] = key;
                            removeTargetKey = hungKey;
                        }
                    }
                }
                else
                {
                    useImageKeyDictionary.Add(keyCode, key);
                }

                if (removeTargetKey != null)
                {
                    ClearImageCache_Main(removeTargetKey);
                }
            }
        }

        private void ClearImageCache_Main(ImageCacheKey removeTargetKey)
        {
            if (this.imageDictionaryCache == null || this.imageDictionaryCache.Count == 0)
            {
                return;
            }

            // Eviction is skipped while any consumer's key still matches removeTargetKey by
            // EqualsWithoutZIndex. Otherwise every cached key that matches it that way is disposed
            // and removed, which can mean several entries.
            var isUsed = useImageKeyDictionary.Values.Any((key) => { return removeTargetKey.EqualsWithoutZIndex(key); });

            if (!isUsed)
            {
                // The keys are copied into a list first, so the dictionary is not changed while
                // its Keys view is being enumerated.
                List<ImageCacheKey> deleteTargetKeys = this.imageDictionaryCache.Keys.Where((key) => { return removeTargetKey.EqualsWithoutZIndex(key); }).ToList();

                foreach (var deleteTargetKey in deleteTargetKeys)
                {
                    var dic = this.imageDictionaryCache[deleteTargetKey];
                    if (dic != null)
                    {
                        MeasurementDataProvider.DisposeImageDic(dic);
                    }

                    this.imageDictionaryCache.Remove(deleteTargetKey);
                }
            }
            
        }

        #endregion Clear

        #region Query

        /// <summary>
        /// Returns true only when the consumer has a registered key whose column or row differs; an
        /// unknown key code, a null key or an empty registry gives false.
        /// </summary>
        public bool IsDiffenceWell(int keyCode, int column, int row)
        {
            if (useImageKeyDictionary?.Count == 0)
            {
                return false;
            }

            bool result = false;

            lock (access_lock_object)
            {
                if (useImageKeyDictionary.ContainsKey(keyCode))
                {
                    var hungKey = useImageKeyDictionary[keyCode];

                    if (hungKey != null)
                    {
                        result = !hungKey.Column.Equals(column) || !hungKey.Row.Equals(row);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as IsDiffenceWell but compares only TimePoint.
        /// </summary>
        public bool IsDiffenceTimepoint(int keyCode, int timepoint)
        {
            if (useImageKeyDictionary?.Count == 0)
            {
                return false;
            }

            bool result = false;

            lock (access_lock_object)
            {
                if (useImageKeyDictionary.ContainsKey(keyCode))
                {
                    var hungKey = useImageKeyDictionary[keyCode];

                    if (hungKey != null)
                    {
                        result = !hungKey.TimePoint.Equals(timepoint);
                    }
                }
            }

            return result;
        }

        #endregion Query

    }
}
