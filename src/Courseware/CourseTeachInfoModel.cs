/*
 * Abstract base for a course's step-guidance model, built over a TeachInfoModel whose entries each
 * have a title and a list of content items. The content strings carry rich-text tags for font
 * size, sprites and formulas. This class finds those tags with regular expressions, then either
 * parses them or rewrites them in place. Subclasses supply the source data and the Refresh, Pack
 * and NotifyDataDirty hooks. The public methods that change content here end by calling
 * NotifyDataDirty. Two abstract subclasses, V10 and V20, add typed item access, and
 * AddOrUpdateTeachInfoData works only through the V20 type.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Courseware
{
    public abstract class CourseTeachInfoModel
    {
        //格式：[任意内容] + <size=整数>文字[任意内容] + </size>[任意内容]
        private const string CFontSizeStart = "<size=";
        private const string CFontSizeEnd = ">";

        //格式：[任意内容] + <sprite n=SpriteName>文字[任意内容] + </sprite>[任意内容]
        private const string CSpriteStart = "<sprite n=";
        /// <summary>
        /// Matches the run of non-space characters after "&lt;sprite n=", so a match stops at the
        /// first space in the tag.
        /// </summary>
        private const string CSpriteStartPattern = @"\S{0,}";
        private const string CSpriteEnd = " c=white>";
        private const string CSpriteScale = " s=";
        private const string CSpriteWidth = " w=";
        private const string CSpriteHeight = " h=";
        /// <summary>
        /// Only sprite tags whose attributes come in the order n, w, h, s, then c=white, match this
        /// pattern, so UpdateSpriteSize ignores tags with any other order.
        /// </summary>
        private const string CPatternSprite = @"<sprite n=\S{0,} w=\d{0,} h=\d{0,} s=\d{0,} c=white>";

        //格式：<formula n=FormulaName s=FormulaSpriteName w=宽 h=高 c=white>
        private const string CFormulaStart = "<formula n=";
        private const string CFormulaSprite = " s=";
        private const string CFormulaEnd = " c=white>";
        /// <summary>
        /// Formula tags must list n, s, w, h, then c=white in that order to match; GetFormulas
        /// depends on this order when it slices out each value.
        /// </summary>
        private const string CPatternFormula = @"<formula n=\S{0,} s=\S{0,} w=\d{0,} h=\d{0,} c=white>";

        public abstract string Version { get; }
        internal abstract TeachInfoModel SrcData { get; }

        internal abstract void Refresh();
        internal abstract void Pack();
        public abstract void UpdateTeachInfoTitle(string oldTitle, string newTitle);
        public abstract bool RemoveTeachInfo(string title);
        public abstract bool Clear();
        internal abstract void NotifyDataDirty();

        /// <summary>
        /// 获取该试验步骤包含的全部示意图Sprite名
        /// </summary>
        public ICollection<string> GetDiagramInfo()
        {
            // Finds the first entry whose title CourseLogicTexts lists under
            // "Multi_CU_ExperimentStep" and collects the sprite names in its contents. For
            // example, "<sprite n=beaker w=40 h=40 s=1 c=white>" matches "<sprite n=beaker", which
            // gives "beaker". The result is null when no entry matches, and an empty list when an
            // entry matches but has no sprite tags.
            ConcreteTeachInfoItemV20 concreteDiagInfo = null;
            for (int i=0;i< SrcData.listTeachInfoData.Count;i++)
            {
                if (Singleton<CourseLogicTexts>.Instance.Contains("Multi_CU_ExperimentStep", SrcData.listTeachInfoData[i].title, true))
                {
                    concreteDiagInfo = new ConcreteTeachInfoItemV20(SrcData.listTeachInfoData[i]);
                    break;
                }
            }
            if (concreteDiagInfo != null)
            {
                List<string> spriteName = new List<string>();
                foreach (CourseTeachInfoContentV20 contentData in concreteDiagInfo.ContentList)
                {
                    string patternStart = CSpriteStart + CSpriteStartPattern;
                    MatchCollection headMatchs = Regex.Matches(contentData.ContentText, patternStart);
                    foreach (var item in headMatchs)
                    {
                        string value = item.ToString();
                        string temp = value.Replace(CSpriteStart, "");
                        spriteName.Add(temp);
                    }
                }
                return spriteName;
            }
            return null;
        }
        /// <summary>
        /// Fills four parallel lists, one element per formula tag across all entries, so index i in
        /// each list describes the same tag. For example, "&lt;formula n=f1 s=sp1 w=120 h=40
        /// c=white&gt;" adds f1, sp1, 120 and 40. Each value runs from its attribute prefix to the
        /// next space.
        /// </summary>
        public void GetFormulas(out List<string> listFormulaName, out List<string> listSpriteName, out List<int> listSpriteW, out List<int> listSpriteH)
        {
            listFormulaName = new List<string>();
            listSpriteName = new List<string>();
            listSpriteW = new List<int>();
            listSpriteH = new List<int>();
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                TeachInfoData item = SrcData.listTeachInfoData[i];
                foreach (TeachInfoContentData contentData in item.contents)
                {
                    MatchCollection headMatchs = Regex.Matches(contentData.content, CPatternFormula);
                    foreach (var match in headMatchs)
                    {
                        string value = match.ToString();
                        int headLength = CFormulaStart.Length;
                        string formulaName = value.Substring(headLength, value.IndexOf(" ", headLength) - headLength);
                        listFormulaName.Add(formulaName);

                        headLength = value.IndexOf(CFormulaSprite) + CFormulaSprite.Length;
                        string spriteName = value.Substring(headLength, value.IndexOf(" ", headLength) - headLength);
                        listSpriteName.Add(spriteName);

                        headLength = value.IndexOf(CSpriteWidth) + CSpriteWidth.Length;
                        string widthText = value.Substring(headLength, value.IndexOf(" ", headLength) - headLength);
                        // The pattern allows an empty digit run, and Convert.ToInt32 throws
                        // FormatException on empty text, so a tag such as "w= h=" fails here.
                        int width = System.Convert.ToInt32(widthText);
                        listSpriteW.Add(width);

                        headLength = value.IndexOf(CSpriteHeight) + CSpriteHeight.Length;
                        string heightText = value.Substring(headLength, value.IndexOf(" ", headLength) - headLength);
                        int height = System.Convert.ToInt32(heightText);
                        listSpriteH.Add(height);
                    }
                }
            }
        }

        /// <summary>
        /// 获取步骤提示信息。如果不含有该步骤或者title为空，则返回null
        /// </summary>
        public CourseTeachInfoItemV20 GetTeachInfoData(string title)
        {
            // Returns a new wrapper around the first entry whose title is an exact match, or null
            // when there is no match.
            if (string.IsNullOrEmpty(title))
            {
                return null;
            }
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                if (SrcData.listTeachInfoData[i].title == title)
                {
                    return new ConcreteTeachInfoItemV20(SrcData.listTeachInfoData[i]);
                }
            }
            return null;
        }

        /// <summary>
        /// 更改infoData中对应下标的teachInfo数据
        /// </summary>
        public void AddOrUpdateTeachInfoData(CourseTeachInfoItemV20 infoData)
        {
            // Items that are null, or not ConcreteTeachInfoItemV20, are ignored without any
            // notice.
            if (infoData == null)
            {
                return;
            }
            if (!(infoData is ConcreteTeachInfoItemV20))
            {
                return;
            }
            // The caller must be a CourseTeachInfoModelV20, because the as-cast yields null
            // otherwise. The order matters: the item is stored first, then Refresh, then formula
            // cleanup, and only then is the data marked dirty.
            CourseTeachInfoModelV20 teachInfoModel = this as CourseTeachInfoModelV20;
            teachInfoModel.UpdateTeachInfo(infoData);
            Refresh();
            UpdateFormulaData();
            NotifyDataDirty();
        }

        /// <summary>
        /// 根据指定步骤名，过滤试验步骤列表中的非指定的teachInfo数据
        /// </summary>
        public void FliterTeachInfoList(List<string> itemNameList)
        {
            // Rebuilds the entry list in the order given by itemNameList and drops titles that are
            // not listed. For example, source [A,B,C] with names [C,A] gives [C,A]. Each kept
            // entry is a new TeachInfoData that shares its contents list with the original entry.
            List<TeachInfoData> listData = new List<TeachInfoData>();
            for (int i = 0; i < itemNameList.Count; i++)
            {
                TeachInfoData infoData = new TeachInfoData();
                for (int j = 0; j < SrcData.listTeachInfoData.Count; j++)
                {
                    if (SrcData.listTeachInfoData[j].title == itemNameList[i])
                    {
                        infoData.title = SrcData.listTeachInfoData[j].title;
                        infoData.contents = SrcData.listTeachInfoData[j].contents;
                        listData.Add(infoData);
                    }
                }
            }
            SrcData.listTeachInfoData = listData;
            NotifyDataDirty();
        }
          
        /// <summary>
        /// 获取当前实验步骤中包含的操作步骤列表
        /// </summary>
        public ICollection<string> GetAllTeachInfoName()
        {
            // Returns the titles in list order, or an empty list when SrcData is null.
            List<string> teachInfoNameList = new List<string>();
            if (SrcData == null)
            {
                return teachInfoNameList;
            }
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                teachInfoNameList.Add(SrcData.listTeachInfoData[i].title);
            }
            return teachInfoNameList;
        }

        /// <summary>
        /// 根据公式编辑器中Latex名称，获取对应的公式Latex语句
        /// </summary>
        public string GetFormulaLatex(string name)
        {
            // Searches formulaDict in every content item of every entry and returns the first
            // Latex text found under the given name. Both a miss and an empty name give
            // string.Empty.
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            string latex = "";
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                TeachInfoData data = SrcData.listTeachInfoData[i];
                for (int j = 0; j < data.contents.Count; j++)
                {
                    if (data.contents[j].formulaDict.ContainsKey(name))
                    {
                        latex = data.contents[j].formulaDict[name];
                        return latex;
                    }
                }
            }
            return latex;
        }

        /// <summary>
        /// 修改试验步骤指导面板内容中的字号大小。
        /// </summary>
        /// <param name="sizeScale">字体大小缩放比例，小于等于0时，默认不更改文本内容</param>
        public void UpdateFontSize(float sizeScale)
        {
            // A scale of zero or less leaves the text untouched and does not mark the data dirty.
            if (sizeScale <= 0)
            {
                return;
            }
            List<string> newContents = new List<string>();
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                TeachInfoData data = SrcData.listTeachInfoData[i];
                foreach (TeachInfoContentData contentData in data.contents)
                {
                    string originalTxt = contentData.content;
                    string headStart = CFontSizeStart + @"\d{0,}>";
                    MatchCollection headMatchs = Regex.Matches(originalTxt, headStart);
                    // The matches are found once in the original text, but each rewrite can change
                    // the text's length. offset holds the total length change so far, so later
                    // matches are cut at the right place. With scale 10, "<size=20>a<size=10>b"
                    // turns its first tag into "<size=200>", offset becomes 1, and the second tag
                    // is found at 11 instead of 10.
                    int offset = 0;

                    //size先做替换然后截取处理
                    foreach (Match item in headMatchs)
                    {
                        string headStr = item.ToString();
                        string ansStr = headStr.Replace(CFontSizeStart, "");
                        ansStr = ansStr.Replace(CFontSizeEnd, "");
                        float origSize = 0;
                        // TryParse writes 0 to origSize when it fails, so an empty "<size=>"
                        // becomes "<size=0>".
                        if (float.TryParse(ansStr, out origSize))
                        {
                            origSize *= sizeScale;
                        }

                        // CeilToInt rounds the scaled size up: 15 × 1.1 = 16.5 becomes 17.
                        string newHeadText = CFontSizeStart + Mathf.CeilToInt(origSize) + CFontSizeEnd;
                        string preStr = originalTxt.Substring(0, item.Index + offset);
                        string latterStr = originalTxt.Substring(item.Index + offset + headStr.Length);
                        originalTxt = preStr + newHeadText + latterStr;
                        offset += newHeadText.Length - headStr.Length;
                    }
                    contentData.content = originalTxt;
                }
            }
            this.NotifyDataDirty();
        }

        /// <summary>
        /// 修改试验步骤指导面板内容中的示意图大小。
        /// </summary>
        /// <param name="sizeScale">示意图缩放比例</param>
        public void UpdateSpriteSize(float sizeScale)
        {
            // There is no guard on sizeScale, so a scale of 0 writes s=0 into every matched tag.
            // Each tag's " s=" value is scaled, rounded up and written back.
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                TeachInfoData data = SrcData.listTeachInfoData[i];
                foreach (TeachInfoContentData contentData in data.contents)
                {
                    string allContentTxt = contentData.content;
                    MatchCollection headMatchs = Regex.Matches(allContentTxt, CPatternSprite);

                    foreach (Match item in headMatchs)
                    {
                        string singleTag = item.ToString();
                        string sizePattern = @" s=\d{0,}";
                        Match sizeMatch = Regex.Match(singleTag, sizePattern);
                        string matchSizeStr = sizeMatch.ToString().Replace(CSpriteScale, "");

                        float matchSize = 1;
                        // TryParse sets matchSize to 0 when it fails, which replaces the initial
                        // 1, so an empty "s=" value becomes "s=0".
                        if (float.TryParse(matchSizeStr, out matchSize))
                        {
                            matchSize = matchSize * sizeScale;
                        }
                        string newScaleTxt = CSpriteScale + Mathf.CeilToInt(matchSize);
                        string newSingleTabStr = singleTag.Replace(sizeMatch.ToString(), newScaleTxt);
                        // Replace rewrites every identical copy of the tag at once. A later match
                        // of the same text then finds nothing to replace, so each copy is scaled
                        // only once.
                        allContentTxt = allContentTxt.Replace(singleTag, newSingleTabStr);
                    }
                    contentData.content = allContentTxt;
                }
            }
            this.NotifyDataDirty();
        }

        /// <summary>
        /// 根据内容中的公式标签，更新公式编辑器中的Latex语句。
        /// </summary>
        private void UpdateFormulaData()
        {
            // Collects the text matched by the formula-head pattern in every content item. Any
            // formulaDict entry whose key equals one of those strings is then removed from every
            // content item.
            List<string> titleNameList = new List<string>();
            for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
            {
                TeachInfoData item = SrcData.listTeachInfoData[i];

                foreach (TeachInfoContentData contentData in item.contents)
                {
                    string allContentTxt = contentData.content;
                    string headStart = "<formula n=" + @"\S{0,}";
                    MatchCollection headMatchs = Regex.Matches(allContentTxt, headStart);

                    foreach (Match match in headMatchs)
                    {
                        string headStr = match.ToString();
                        string titleName = headStr.Replace(CSpriteStart, "");
                        titleNameList.Add(titleName);
                    }
                }
            }
            //更改公式编辑器中Latex语句
            for (int j = 0; j < titleNameList.Count; j++)
            {
                string itemName = titleNameList[j];
                for (int i = 0; i < SrcData.listTeachInfoData.Count; i++)
                {
                    TeachInfoData data = SrcData.listTeachInfoData[i];
                    for (int k = 0; k < data.contents.Count; k++)
                    {
                        if (data.contents[k].formulaDict.ContainsKey(itemName))
                        {
                            data.contents[k].formulaDict.Remove(itemName);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Version 1.0 model that adds typed item lookup, adding and removing.
    /// </summary>
    public abstract class CourseTeachInfoModelV10 : CourseTeachInfoModel
    {
        public abstract IEnumerable<CourseTeachInfoItemV10> TeachItemDatas { get; }

        public abstract CourseTeachInfoItemV10 GetTeachItemData(string title);
        public abstract void AddTeachInfo(CourseTeachInfoItemV10 info);
        public abstract bool RemoveTeachInfo(CourseTeachInfoItemV10 info);
    }

    public abstract class CourseTeachInfoModelV20 : CourseTeachInfoModel
    {
        public abstract IEnumerable<CourseTeachInfoItemV20> TeachItemDatas { get; }
        /// <summary>
        /// Number of items, so a caller does not have to enumerate TeachItemDatas to count them.
        /// </summary>
        public abstract int TeachItemDatasCount { get; }

        public abstract void AddTeachInfo(CourseTeachInfoItemV20 info);
        public abstract void UpdateTeachInfo(CourseTeachInfoItemV20 info);
        public abstract bool RemoveTeachInfo(CourseTeachInfoItemV20 info);
    }
}
