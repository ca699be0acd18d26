/*
 * Maps a package model's Type string to a ZGExercise.kExerciseType by exact, case-sensitive
 * comparison. "choice" and "multichoice" both map to 自定义选择, which is also returned for any
 * unmatched or null Type; a null model throws NullReferenceException.
 */
using System;
using FendaRio.ZhuGe.Module;
using FendaRio.Models;

namespace FendaRio.ZhuGe.Common
{
    internal class ZGTool
    {
        /// <summary>
        /// Example: Type "scantron" gives 答题卡, while "Scantron" falls through to 自定义选择.
        /// </summary>
        public static ZGExercise.kExerciseType GetSubjectType(ClassPackageModel model)
        {
            ZGExercise.kExerciseType type = ZGExercise.kExerciseType.自定义选择;
            if (model.Type == "choicevote")
            {
                type = ZGExercise.kExerciseType.投票;
            }
            else if (model.Type == "scantron")
            {
                type = ZGExercise.kExerciseType.答题卡;
            }
            else if (model.Type == "sys")
            {
                type = ZGExercise.kExerciseType.翼课习题;
            }
            else if (model.Type == "choice" || model.Type == "multichoice")
            {
                type = ZGExercise.kExerciseType.自定义选择;
            }
            else if (model.Type == "fillblank")
            {
                type = ZGExercise.kExerciseType.自定义填空;
            }
            else if (model.Type == "ans")
            {
                type = ZGExercise.kExerciseType.自定义简答;
            }
            return type;
        }
    }
}
