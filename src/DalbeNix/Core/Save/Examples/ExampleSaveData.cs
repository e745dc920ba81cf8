/*
 * Holds a sample save record (a score, a player name and a list of per-level completion flags and
 * durations), with methods to fill it with fixed values, change some of them, and print it as
 * text. CreateDefault must run before ChangeData or ToText, because both of them read the levels
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DalbeNix.Core.Save.Examples {
    [Serializable]
    public class ExampleSaveData : SaveData<ExampleSaveData> {
        public int    score;
        public string playerName;

        [Serializable]
        public class Level {
            public bool  isDone;
            public float duration;
        }

        public List<Level> levels;

        public void CreateDefault() {
            score      = 0xC0FFEE;
            playerName = "Sam Player";
            levels = new List<Level>() {
                new Level() {
                    isDone   = false,
                    duration = 0xBAD
                },
                new Level() {
                    isDone   = true,
                    duration = 0x1
                },
                new Level() {
                    isDone   = true,
                    duration = 0xF00
                },
                new Level() {
                    isDone   = false,
                    duration = 0xCCC
                }
            };
        }

        public void ChangeData() {
            // The literal is larger than int.MaxValue, so the cast needs unchecked to compile, and
            // it stores a wrapped negative value.
            score = unchecked((int) 0xDEADFACE);
            // This needs at least three levels, which CreateDefault provides.
            levels[2].duration = 0xF00F00;
        }

        public string ToText() {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine($"Score: {score}");
            stringBuilder.AppendLine($"Player: {playerName}");
            stringBuilder.AppendLine("Levels:");

            for (int i = 0; i < levels.Count; i++) {
                Level level = levels[i];

                // The index is padded to two digits, so 3 prints as "03", and the flag prints as 1
                // or 0.
                stringBuilder.AppendLine($"  i:{i.ToString("D2")} isDone:{(level.isDone ? '1' : '0')} duration:{level.duration}");
            }

            return stringBuilder.ToString();
        }
    }
}
