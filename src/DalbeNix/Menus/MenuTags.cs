/*
 * Keeps one shared tag list. CreateFromLoad reads comma-separated tags from a file in the
 * persistent data folder and trims each one, or uses the given defaults when the file is absent.
 * Create only replaces the shared instance.
 */
using System;
using System.IO;
using UnityEngine;

namespace DalbeNix.Menus
{
    public class MenuTags
    {
        public static MenuTags Instance;
        public string[] Tags;

        private static string SaveMenuTagsPath;

        public static bool Exists => !string.IsNullOrEmpty(SaveMenuTagsPath);

        public static void Create(string[] tags)
        {
            Instance = new MenuTags()
            {
                Tags = tags,
            };
        }

        public static void CreateFromLoad(string[] defaultTags)
        {
            // The path is set before the file check, so Exists becomes true even when the defaults
            // are used.
            SaveMenuTagsPath = Path.Combine(Application.persistentDataPath, "menutags.arp");

            if (!File.Exists(SaveMenuTagsPath)) Create(defaultTags);
            else
            {
                string[] tags = File.ReadAllText(SaveMenuTagsPath).Split(',');
                for (int i = 0; i < tags.Length; i++)
                    tags[i] = tags[i].Trim();

                Create(tags);
            }
        }
    }
}
