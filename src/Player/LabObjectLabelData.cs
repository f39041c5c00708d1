/*
 * Holds a lab identifier and a list of label points, each with a name, path, content text and
 * quadrant number. The constructor starts with an empty id and an empty list, so a new instance
 * has no null fields.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public class LabObjectLabelData
    {
        public string labId;
        public List<LabelPoint> points;

        public LabObjectLabelData() 
        {
            labId = "";
            points = new List<LabelPoint>();
        }

        public class LabelPoint 
        {
            public string name;
            public string Path;
            public string Content;
            public int Quadrant;
        }
    }
}
