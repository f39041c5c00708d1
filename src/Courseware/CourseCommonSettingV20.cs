/*
 * Binds the general course options to a LabModel_2_0_0.CommonSettingData object and binds the
 * scale to the global GameObjScale.GameScale value. Setters skip unchanged values. For the five
 * general switches, a change fires that switch's own event, then OnGeneralSettingChanged, then the
 * owning CourseSetting's name notification, then the dirty callback for IRedStateNode listeners.
 * Other members report less: Subject and EleLineRaidus only mark dirty, and the observation-window
 * flags raise no events. TableHeight is not stored here but fetched from the scene manager on each
 * read.
 */
using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.RedSys;
using System;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseCommonSettingV20 : CourseCommonSetting, IRedStateNode
    {
        private CourseSetting courseSetting;
        private LabModel_2_0_0.CommonSettingData settingData;

        public CourseCommonSettingV20(CourseSetting courseSetting, LabModel_2_0_0.CommonSettingData settingData)
        {
            this.SetData(courseSetting, settingData);
        }

        /// <summary>
        /// courseSetting and settingData must be assigned before SuoFangBiLi, because that setter
        /// writes to both. If the global scale already equals the stored value nothing else
        /// happens; otherwise the scale event, course notification and dirty callback all fire
        /// during this call.
        /// </summary>
        public void SetData(CourseSetting courseSetting, LabModel_2_0_0.CommonSettingData settingData)
        {
            this.courseSetting = courseSetting;
            this.settingData = settingData;
            SuoFangBiLi = settingData.suoFangBiLi;
        }

        /// <summary>
        /// Null until RegisterStateChange is called, so changes made during construction raise no
        /// dirty callback.
        /// </summary>
        private Action<bool> stateChangeAction;

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        public void NotifyStateChanged(bool isRed)
        {
        }

        protected void InvokeStateChange(bool isDirty = true)
        {
            stateChangeAction?.Invoke(isDirty);
        }
        /// <summary>
        /// Raised after each per-switch event for QiDongYinXiao, XianShiSunHuai, XianShiDuShu,
        /// XianShiXuHao and ShiJianKongZhi, so one listener can watch all five; the scale and
        /// observation-window settings do not raise it.
        /// </summary>
        readonly SettingChangeEvent onGeneralSettingChanged = new();
        public override SettingChangeEvent OnGeneralSettingChanged => onGeneralSettingChanged;

        readonly SettingBoolChangeEvent onQiDongYinXiaoChanged = new();
        /// <summary>
        /// Order on change: own event with the new value, general event, course notification, dirty
        /// callback; listeners on the own event already see the updated stored value.
        /// </summary>
        public override bool QiDongYinXiao
        {
            get => settingData.qiDongYinXiao;
            set
            {
                if (settingData.qiDongYinXiao == value)
                    return;

                settingData.qiDongYinXiao = value;
                OnQiDongYinXiaoChanged.Invoke(value);
                OnGeneralSettingChanged.Invoke();
                courseSetting.NotifyChangeEvent(nameof(QiDongYinXiao));
                InvokeStateChange();
            }
        }
        public override SettingBoolChangeEvent OnQiDongYinXiaoChanged => onQiDongYinXiaoChanged;

        readonly SettingBoolChangeEvent onXianShiSunHuaiChanged = new();
        public override bool XianShiSunHuai
        {
            get => settingData.xianShiSunHuai;
            set
            {
                if (settingData.xianShiSunHuai == value)
                    return;

                settingData.xianShiSunHuai = value;
                OnXianShiSunHuaiChanged.Invoke(value);
                OnGeneralSettingChanged.Invoke();
                courseSetting.NotifyChangeEvent(nameof(XianShiSunHuai));
                InvokeStateChange();
            }
        }
        public override SettingBoolChangeEvent OnXianShiSunHuaiChanged => onXianShiSunHuaiChanged;

        readonly SettingBoolChangeEvent onXianShiDuShuChanged = new();
        public override bool XianShiDuShu
        {
            get => settingData.xianShiDuShu;
            set
            {
                if (settingData.xianShiDuShu == value)
                    return;

                settingData.xianShiDuShu = value;
                OnXianShiDuShuChanged.Invoke(value);
                OnGeneralSettingChanged.Invoke();
                courseSetting.NotifyChangeEvent(nameof(XianShiDuShu));
                InvokeStateChange();
            }
        }
        public override SettingBoolChangeEvent OnXianShiDuShuChanged => onXianShiDuShuChanged;

        readonly SettingBoolChangeEvent onXianShiXuHaoChanged = new();
        public override bool XianShiXuHao
        {
            get => settingData.xianShiXuHao;
            set
            {
                if (settingData.xianShiXuHao == value)
                    return;

                settingData.xianShiXuHao = value;
                OnXianShiXuHaoChanged.Invoke(value);
                OnGeneralSettingChanged.Invoke();
                courseSetting.NotifyChangeEvent(nameof(XianShiXuHao));
                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnXianShiXuHaoChanged => onXianShiXuHaoChanged;

        readonly SettingBoolChangeEvent onShiJianKongZhiChanged = new();
        public override bool ShiJianKongZhi
        {
            get => settingData.shiJianKongZhi;
            set
            {
                if (settingData.shiJianKongZhi == value)
                    return;

                settingData.shiJianKongZhi = value;
                OnShiJianKongZhiChanged.Invoke(value);
                OnGeneralSettingChanged.Invoke();
                courseSetting.NotifyChangeEvent(nameof(ShiJianKongZhi));
                InvokeStateChange();
            }
        }

        public override SettingBoolChangeEvent OnShiJianKongZhiChanged => onShiJianKongZhiChanged;

        readonly SettingFloatChangeEvent onSuoFangBiLiChanged = new();
        /// <summary>
        /// Reads the global GameObjScale.GameScale rather than the stored field, so all instances
        /// share one scale and the last write wins. The setter compares floats exactly and, on a
        /// change, updates the global first and then settingData.suoFangBiLi. Example: with the
        /// global at 1, setting 1.5 stores 1.5 in both and fires the events; setting 1.5 again
        /// returns early.
        /// </summary>
        public override float SuoFangBiLi
        {
            get => GameObjScale.GameScale;
            set
            {
                if (GameObjScale.GameScale == value)
                    return;

                GameObjScale.GameScale = value;
                settingData.suoFangBiLi = value;
                OnSuoFangBiLiChanged.Invoke(value);
                courseSetting.NotifyChangeEvent(nameof(SuoFangBiLi));
                InvokeStateChange();
            }
        }
        public override SettingFloatChangeEvent OnSuoFangBiLiChanged => onSuoFangBiLiChanged;

        /// <summary>
        /// Module name stored in settingData.moKuai; a change only marks dirty, with no event and
        /// no course notification.
        /// </summary>
        public override string Subject
        {
            get => settingData.moKuai;
            set 
            { 
                if(settingData.moKuai == value) return;

                settingData.moKuai = value;
                InvokeStateChange();
            }
        }
        public override float TableHeight
        {
            get 
            {
                // Resolved from the Autofac container on every read and not cached; returns 0 when
                // resolution yields null.
                var sceneMgr = Autofac.ResolutionExtensions.Resolve<ISceneManager>(Autofac.DependencyInjection.Container); ;
                if (sceneMgr != null)
                    return sceneMgr.TableHeight;
                return 0;
            }

        }

        /// <summary>
        /// Kept in a private field rather than in settingData, so each new instance starts at 0.003
        /// and the value is not written to the backing data; a change only marks dirty.
        /// </summary>
        public override float EleLineRaidus
        {
            get => eleLineRaidus;
            set
            {
                if (eleLineRaidus == value)
                    return;

                eleLineRaidus = value;
                InvokeStateChange();
            }
        }
        float eleLineRaidus = 0.003f;

        /// <summary>
        /// Stored and reported to the course setting like the other switches, but it raises no
        /// per-setting or general event.
        /// </summary>
        public override bool XianShiGuanChaChuangKou
        {
            get => settingData.xianShiGuanChaChuangKou;
            set
            {
                if (settingData.xianShiGuanChaChuangKou == value)
                    return;

                settingData.xianShiGuanChaChuangKou = value;
                courseSetting.NotifyChangeEvent(nameof(XianShiGuanChaChuangKou));
                InvokeStateChange();
            }
        }

        public override bool XuanZhongGuanChaChuangKou
        {
            get => settingData.xuanZhongGuanChaChuangKou;
            set
            {
                if (settingData.xuanZhongGuanChaChuangKou == value)
                    return;

                settingData.xuanZhongGuanChaChuangKou = value;
                courseSetting.NotifyChangeEvent(nameof(XuanZhongGuanChaChuangKou));
                InvokeStateChange();
            }
        }
    }
}
