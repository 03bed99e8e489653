/*
 * Picks a random subset of a list and treats a string as a comma-separated list.
 * RandomizeCollection draws distinct random indexes and then copies those elements. ToList and
 * Remove both split on commas without trimming, so text that Remove produces can be read back with
 * ToList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrganicFollowers.Helper
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns min(maxItems, Count) distinct elements in random order. A maxItems of at least
        /// Count gives a full shuffle, and an empty source gives an empty list.
        /// </summary>
        public static IList<TSource> RandomizeCollection<TSource>(this IList<TSource> source, int maxItems)
        {
            int?[] indexes = new int?[source.Count > maxItems ? maxItems : source.Count];

            Random random = new Random();

            for (int i = 0; i < indexes.Length; i++)
            {
                // Her işçi elemanı için, dizin oluşturucu kaynak koleksiyon dizinini, koleksiyondan önceden koleksiyona yerleştirilmediği ilk dizini bulmayı amaçlar.
                int index = -1;
                // Unfilled slots are still null and never equal a real index, so this redraws
                // until the index is unused. For example, Count 5 and maxItems 3 yield three
                // different indexes from 0 to 4.
                while (indexes.Contains(index = random.Next(0, source.Count)))
                {
                }

                // Yeni elemanı kaydedin.
                indexes[i] = index;
            }

            // Rastgele düzenlenmiş son liste
            IList<TSource> result = new List<TSource>();

            // Yukarıda oluşturulan kullanım indekslerini dizinler.
            foreach (int index in indexes)
            {
                result.Add(source.ElementAt(index));
            }

            return result;
        }

        public static List<string> ToList(this string val)
        {
            try
            {
                // Splits on commas only, with no trimming, so "a, b" gives "a" and " b", and an
                // empty string gives one empty item.
                return val.Split(',').ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string Remove(this string val, string txt)
        {
            try
            {
                var text = "";
                // Keeps each item that differs exactly from txt and isn't blank, and appends a
                // comma after each one. For example, "a,b,,c" minus "b" gives "a,c,".
                var list = val.Split(',').ToList();
                foreach (string item in list)
                {
                    if (item != txt && !string.IsNullOrEmpty(item.Trim()))
                    {
                        text += item + ",";
                    }
                }
                return text;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
