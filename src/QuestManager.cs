/*
 * Routes quest reads and writes by name to four quest types, reading a static questValue or
 * calling the matching Use instance. Unknown names return 0 on read and are ignored on write and
 * load.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    /// <summary>
    /// This script reflects your current progress and allows you to set a new one
    /// </summary>
    public class QuestManager : MonoBehaviour
    {
        public static int GetCurrentValue(string questName)
        {
            int value = 0;
            // The string switch compares exactly and case-sensitively, so a name must match a case
            // label or the method returns the initial 0.
            switch (questName)
            {
                case "FreshAir":
                    value = QuestFreshAir.questValue; break;

                case "Aftermath":
                    value = QuestAftermath.questValue; break;

                case "Map":
                    value = QuestMap.questValue; break;

                case "TutorialIntroduction":
                    value = QuestTutorialIntroduction.questValue; break;
            }
            return value;
        }
        public static void SetQuestStatus(string questName, int value)
        {
            switch(questName)
            {
                case "FreshAir":
                    // FreshAir, Aftermath and Map are called with false as a second argument,
                    // while TutorialIntroduction uses the one-argument call.
                    QuestFreshAir.Use.SetQuestStatus(value, false);
                    break;

                case "Aftermath":
                    QuestAftermath.Use.SetQuestStatus(value, false);
                    break;

                case "Map":
                    QuestMap.Use.SetQuestStatus(value, false);
                    break;

                case "TutorialIntroduction":
                    QuestTutorialIntroduction.Use.SetQuestStatus(value);
                    break;
            }
        }
        /// <summary>
        /// Hands an array of saved values to the load method of FreshAir, Aftermath or Map; any
        /// other name, including TutorialIntroduction, does nothing.
        /// </summary>
        public static void SetQuestStatusOnLoad(string questName, int[] values)
        {
            switch (questName)
            {
                case "FreshAir":
                    QuestFreshAir.Use.SetQuestStatusOnLoad(values);
                    break;

                case "Aftermath":
                    QuestAftermath.Use.SetQuestStatusOnLoad(values);
                    break;

                case "Map":
                    QuestMap.Use.SetQuestStatusOnLoad(values);
                    break;
            }
        }
    }
}
