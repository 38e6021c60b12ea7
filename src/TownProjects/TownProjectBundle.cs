/*
 * Groups town project tags and resolves them, in the same order, to their definitions through
 * TownProject.Get, and a debug helper marks every listed project done through its state object.
 */
namespace TownProjects {
    using System;
    using UnityEngine;

    [Serializable]
    public class TownProjectBundle {
        public TownProjectTag[] projects;
        public string description2;

        public TownProject[] GetProjects() {
            TownProject[] objs = new TownProject[projects.Length];
            for (int i = 0; i < objs.Length; i++) objs[i] = TownProject.Get(projects[i]);
            return objs;
        }

        private bool ProjectIsPlaceholder(TownProjectTag tp) {
            return tp.ToString().ToLower().Contains("placeholder");
        }

        public void FinishAllProjects_Debug() {
            for (int i = 0; i < projects.Length; i++)
                TownProjectState.Get(projects[i], true).BeDone();
        }
    }
}
