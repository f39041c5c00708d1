/*
 * Loads, parses, saves and creates lab courseware packages, and builds the equipment and drug
 * objects placed in them. Loading unpacks the .lab file, parses the folder named after the lab
 * under the system temp path, then feeds the shared CourseModelV20 in a fixed order: experiment
 * data, step rules, content. Async variants parse via Loom.RunAsync and deliver callbacks through
 * QueueOnMainThread. Saving packs the model into its unpack folder, compresses it to a new .lab
 * file and copies it to the new name's folder. Equipment factories all go through
 * InitEquipmentData, which rewrites the item's common JSON.
 */
using System;
using System.IO;
using RalvoRo.LabEvent;
using RalvoRo.PlayerCore.Player;
using RalvoRo.PlayerCore.Utility;
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;
using LabModel_2_0_0;
using VLabPlatform;
using VLabResource;

namespace RalvoRo.PlayerCore.Courseware
{
    [Autofac.Register(Singleton = true)]
	internal class CoursewareManager : ICoursewareManager, IMsgReceiver
	{
		private readonly CoursewarePacker packer;
		private readonly CoursewareParser parser;
		/// <summary>
		/// Created lazily by the CourseModel getter; code that reads this field directly, as the
		/// load and save paths do, depends on the getter having run first.
		/// </summary>
		private CourseModelV20 courseModel;

		public CoursewareManager()
		{
			// Each "Create" message on the outside channel is routed to OnEquipObjectCreated.
			this.RegisterMsgByChannel(MsgChannel.Outside, "Create", OnEquipObjectCreated);
			this.packer = new CoursewarePacker();
			this.parser = new CoursewareParser();
		}

		public CustomEnvironment Environment
		{
			get { return this.CourseModel.Environment; }
		}

		public CourseModel CourseModel
		{
			get
			{
				// The first access builds and initialises the model, so this getter never returns
				// null.
				if (this.courseModel == null)
				{
					this.courseModel = new CourseModelV20();
					this.courseModel.Initialize();
				}
				return courseModel;
			}
		}

		#region 1.0 2.0实验共用

		public void ResetCourseware()
		{
			// Only clears an existing model; it does not create one, and the file path and name
			// fields are left untouched.
			if (this.courseModel != null)
			{
				this.courseModel.ClearContentData();
				this.courseModel.ClearExperData();
				this.courseModel.ClearStepRuleData();
			}
		}

		public bool UnpackCourseware(string labFilePath)
		{
			return this.packer.Unpack(labFilePath);
		}

		/// <summary>
		/// The unpack runs through Loom.RunAsync, and the callback, which may be null, receives the
		/// unpack result through QueueOnMainThread.
		/// </summary>
		public void UnpackCoursewareAsync(string labFilePath, Action<bool> callback)
		{
			ASETool.Loom.RunAsync(() =>
			{
				var unpackSuccess = this.packer.Unpack(labFilePath);
				ASETool.Loom.QueueOnMainThread(() =>
				{
					callback?.Invoke(unpackSuccess);
				});
			});
		}

		public bool LoadCourseware(string labFilePath)
		{
			var unpackSuccess = this.UnpackCourseware(labFilePath);
			if (!unpackSuccess)
			{
				return false;
			}

			// The path fields are set before parsing, so a parse failure still leaves the model
			// pointing at this file. Backslashes become forward slashes, so C:\labs\acid.lab is
			// stored as C:/labs/acid.lab.
			this.CourseModel.LabFilePath = labFilePath.Replace("\\", "/");
			this.CourseModel.LabFileName = Path.GetFileName(labFilePath);
			this.CourseModel.LabName = Path.GetFileNameWithoutExtension(labFilePath);

			ParaDataEditorList[] editParams;
			LabModel labModel;
			JsonData labJD;
			// 如果是2.0就有实验数据模型
			ExperDataModel experData;
			if (!this.ParseCourseModel(labFilePath, out editParams, out labJD, out labModel, out experData))
				return false;
			// A missing parameter list is replaced by an empty array, so ParaDataEditorManager
			// always receives a non-null value.
			if (editParams == null)
				editParams = new ParaDataEditorList[] { };
			ParaDataEditorManager.Instance.SetData(editParams);
			this.courseModel.SetExperData(experData);
			this.courseModel.LoadStepRuleData();
			this.courseModel.SetContentData(labJD, labModel, true);
			return true;
		}

		public void LoadCoursewareAsync(string labFilePath, Action<bool> callback)
		{
			this.UnpackCoursewareAsync(labFilePath, (success) =>
			{
				// A failed unpack reports false and skips parsing entirely.
				if (!success) {
					callback?.Invoke(false);
					return;
				}
				ASETool.Loom.RunAsync(() =>
				{
					ParaDataEditorList[] editParams;
					LabModel labModel;
					JsonData labJD;
					ExperDataModel experData;
					var parserSuccess = this.ParseCourseModel(labFilePath, out editParams, out labJD, out labModel, out experData);
					ASETool.Loom.QueueOnMainThread(() =>
					{
						if (!parserSuccess) {
							callback?.Invoke(false);
							return;
						}
						if (editParams == null)
							editParams = new ParaDataEditorList[] { };
						ParaDataEditorManager.Instance.SetData(editParams);

						// Unlike the synchronous load, the model's path fields change only after
						// parsing has succeeded.
						this.CourseModel.LabFilePath = labFilePath.Replace("\\", "/");
						this.CourseModel.LabFileName = Path.GetFileName(labFilePath);
						this.CourseModel.LabName = Path.GetFileNameWithoutExtension(labFilePath);

						this.courseModel.SetExperData(experData);
						this.courseModel.LoadStepRuleData(); // 先加载StepRule，以保证步骤数据完整
						this.courseModel.SetContentData(labJD, labModel, true);

						callback?.Invoke(true);
					});
				});
			});
		}

		public void ParseCourseware(string labFilePath, Action<CourseModel> finishedCallback, Action<string> errorCallback)
		{
			// Path checks fail fast through errorCallback before any background work starts; later
			// failures are also reported from QueueOnMainThread.
			if (string.IsNullOrEmpty(labFilePath))
			{
				errorCallback?.Invoke("lab file path is empty or null.");
				return;
			}

			if (!File.Exists(labFilePath))
			{
				errorCallback?.Invoke("lab file does not exist.");
				return;
			}

			this.UnpackCoursewareAsync(labFilePath, (bool success) =>
			{
				if (!success)
				{
					errorCallback?.Invoke("unpack lab file error.");
					return;
				}

				ASETool.Loom.RunAsync(() =>
				{
					ParaDataEditorList[] editParams;
					LabModel labModel;
					JsonData labJD;
					ExperDataModel experData;
					var parserSuccess = this.ParseCourseModel(labFilePath, out editParams, out labJD, out labModel, out experData);
					ASETool.Loom.QueueOnMainThread(() =>
					{
						if (!parserSuccess)
						{
							errorCallback?.Invoke("parse lab data file error.");
							return;
						}

						// A fresh model is built and handed back, so the manager's own CourseModel
						// and ParaDataEditorManager are not touched; the parsed edit parameters
						// are dropped.
						var courseModel = new CourseModelV20();
						courseModel.Initialize();
						courseModel.LabFilePath = labFilePath.Replace("\\", "/");
						courseModel.LabFileName = Path.GetFileName(labFilePath);
						courseModel.LabName = Path.GetFileNameWithoutExtension(labFilePath);

						courseModel.SetExperData(experData);
						courseModel.LoadStepRuleData(); // 先加载StepRule，以保证步骤数据完整
						courseModel.SetContentData(labJD, labModel, true);

						finishedCallback?.Invoke(courseModel);
					});
				});
			});
		}

		/// <summary>
		/// 解析课件的基础数据
		/// 只加载实验基础内容（名称、目的意义、仪器耗材、步骤导航、报告模板等）
		/// </summary>
		/// <param name="labFilePath">实验课件绝对路径</param>
		public void ParseCourseContent(string labFilePath, Action<CourseContent> finishedCallback, Action<string> errorCallback)
		{
			if (string.IsNullOrEmpty(labFilePath))
			{
				errorCallback?.Invoke("lab file path is empty or null.");
				return;
			}

			if (!File.Exists(labFilePath))
			{
				errorCallback?.Invoke("lab file does not exist.");
				return;
			}

			this.UnpackCoursewareAsync(labFilePath, (bool success) =>
			{
				if (!success)
				{
					errorCallback?.Invoke("unpack lab file error.");
					return;
				}

				ASETool.Loom.RunAsync(() =>
				{
					var labName = Path.GetFileNameWithoutExtension(labFilePath);
					// Same unpack folder rule as ParseCourseModel; here only the courseware data
					// file is parsed, not equipment parameters or experiment data.
					var unpackDir = string.Format("{0}/{1}/", DirectoryUtility.GetSystemTempPath(), labName);
					unpackDir = unpackDir.Replace("\\", "/");

					JsonData labJD;
					LabModel labModel;
					var parserSuccess = this.parser.ParseCoursewareData(unpackDir, out labJD, out labModel);
					ASETool.Loom.QueueOnMainThread(() =>
					{
						if (!parserSuccess)
						{
							errorCallback?.Invoke("parse lab data file error.");
							return;
						}

						var courseContent = new CourseContentV20();
						courseContent.Initialize();
						courseContent.SetData(labJD, labModel, false);
						finishedCallback?.Invoke(courseContent);
					});
				});
			});
		}
		#endregion

		public void SaveCourseware(string dstDirPath,
			string labName,
			Action<bool> finishedCallback,
			Action<float> progressCallback,
			Action<string> errorCallback)
		{
			// Both the target folder and the lab name are required; the message goes to the log
			// and to errorCallback.
			if (string.IsNullOrEmpty(dstDirPath) ||
				string.IsNullOrEmpty(labName))
			{
				var message = "dstDirPath or fileName for saving courseware is null or empty";
				PlayerLogger.LogWarning("[CoursewarePlayer] {0}.", message);
				errorCallback?.Invoke(message);
				return;
			}

			// Reading CourseModel here also makes sure the courseModel field used below exists.
			// The current unpack folder is both the packing target and the folder that gets
			// compressed.
			var srcUnpackDir = this.CourseModel.LabUnpackPath;
			var checkSuccess = DirectoryUtility.CheckDirectory(dstDirPath);
			if (!checkSuccess)
			{
				var message = "Require dstDirPath failed.";
				PlayerLogger.LogWarning("[CoursewarePlayer] {0}.", message);
				errorCallback?.Invoke(message);
				return;
			}

			// 1. 打包课件数据
			courseModel.Refresh();
			// The model is refreshed just above, before anything is packed; the step rule is
			// written only when the model has one.
			if(courseModel.StepRule != null)
				courseModel.StepRule.Pack(srcUnpackDir);
			this.packer.PackEquipExparams(srcUnpackDir);
			this.packer.PackExperDatas(srcUnpackDir, this.CourseModel.ExperData);
			// Only the courseware data pack result is checked. On failure errorCallback fires, and
			// neither progress nor finishedCallback is called; the other pack calls' results are
			// not looked at.
			var packSuccess = this.packer.PackCoursewareData(srcUnpackDir);
			if (!packSuccess)
			{
				errorCallback?.Invoke("pack courseware data file error");
				return;
			}
			this.packer.PackReportModel(srcUnpackDir, courseModel.Report);

			// Progress moves from 0.7 to 1.0 only once the compressed file exists and the folder
			// copy has succeeded.
			progressCallback?.Invoke(0.7f);

			ASETool.Loom.RunAsync(() =>
			{
				// 2. 把打包目录打包为lab文件
				var labFileName = string.Format("{0}{1}", labName, ".lab");
				// The archive is named after the lab name plus ".lab", so labName "acid" produces
				// acid.lab inside dstDirPath.
				var saveSuccess = this.packer.CompressFolder(srcUnpackDir, dstDirPath, labFileName);
				if (saveSuccess)
				{
					// 3. 复制打包后的目录到UnpackPath(即LabModel.UnpackPath)
					var newUnpackDir = CourseModel.GetLabUnpackPath(labName);
					// The packed folder is copied to the unpack path derived from the new lab
					// name, so the temp folder matches the new file name.
					try
					{
						DirectoryUtility.CopyDirectory(srcUnpackDir, newUnpackDir);
					}
					catch (Exception ex)
					{
						// A copy failure is reported through errorCallback on the main thread;
						// finishedCallback is then never called for this save.
						ASETool.Loom.QueueOnMainThread(() =>
						{
							errorCallback?.Invoke(string.Format("[CoursewareManager] setup new " + "lab package exception: {0}", ex.Message));
						});
						return;
					}

					ASETool.Loom.QueueOnMainThread(() =>
					{
						// 4. 更新Lab文件（路径、压缩包名称等内容）
						var newLabFilePath = Path.Combine(dstDirPath, labFileName);
						// The model now points at the saved file: dstDirPath "D:/out" with labName
						// "acid" gives LabFilePath "D:/out/acid.lab" and LabName "acid".
						courseModel.LabFilePath = newLabFilePath.Replace("\\", "/");
						courseModel.LabFileName = Path.GetFileName(newLabFilePath);
						courseModel.LabName = Path.GetFileNameWithoutExtension(newLabFilePath);
						progressCallback?.Invoke(1.0f);
					});

					ASETool.Loom.QueueOnMainThread(() =>
					{
						// ResetState is queued after the path update and runs only on success,
						// just before finishedCallback reports true.
						courseModel.ResetState();
						finishedCallback?.Invoke(true);
					});


				}
				else
				{
					// A compression failure reports false without touching the model or the
					// progress.
					ASETool.Loom.QueueOnMainThread(() =>
					{
						finishedCallback?.Invoke(false);
					});
				}
			});
		}

		public void CreateCourseware()
		{
			// 1. 创建课件文档，设置实验基础信息
			this.CourseModel.Create();
			// Create resets the document. The unpack and resource folders are then recreated empty
			// before Clear drops resources already loaded. The file path stays empty until a save
			// sets it.
			this.CourseModel.LabFilePath = string.Empty;
			this.CourseModel.LabName = "预览文档";
			this.CourseModel.LabFileName = "预览文档.lab";

			DirectoryUtility.CreateEmptyDirectory(this.CourseModel.LabUnpackPath);
			DirectoryUtility.CreateEmptyDirectory(this.CourseModel.LabResourcePath);

			// 2. 清理已加载资源
			courseModel.Clear();
		}

		public void ClearCoursewareRes(string labFileName)
		{
			// Builds the same temp folder as ParseCourseModel, so a file acid.lab clears
			// <temp>/acid/.
			var unpackDir = string.Format("{0}/{1}/", DirectoryUtility.GetSystemTempPath(), Path.GetFileNameWithoutExtension(labFileName));
			unpackDir = unpackDir.Replace("\\", "/");
			this.ClearCoursewareData(unpackDir);
		}

		public void ClearCurCoursewareRes()
		{
			this.ClearCoursewareData(this.CourseModel.LabUnpackPath);
		}

		public bool CheckEquipDataSame(CourseEquipData equipA, CourseEquipData equipB)
		{
			return this.parser.CheckEquipDataSame(equipA, equipB);
		}
		#region private functions
		/// <summary>
		/// Parses the three data sets of an already unpacked lab; every out value is assigned by
		/// its parser call, whether or not parsing succeeds.
		/// </summary>
		private bool ParseCourseModel(string labFilePath,
			out ParaDataEditorList[] editParams,
			out JsonData labJD,
			out LabModel labModel,
			out ExperDataModel experData)
		{
			var labName = Path.GetFileNameWithoutExtension(labFilePath);
			// The folder is <temp>/<lab name>/ with forward slashes; for acid.lab it is
			// <temp>/acid/.
			var unpackDir = string.Format("{0}/{1}/", DirectoryUtility.GetSystemTempPath(), labName);
			unpackDir = unpackDir.Replace("\\", "/");

			this.parser.ParseEquipExparams(unpackDir, out editParams);
			// Only the courseware data result decides success; the equipment parameter and
			// experiment data parses fill their out values, but their results are not looked at.
			var parserSuccess = this.parser.ParseCoursewareData(unpackDir, out labJD, out labModel);
			this.parser.ParseExperDatas(unpackDir, out experData);
			return parserSuccess;
		}

		private void ClearCoursewareData(string unpackDir)
		{
			// A null, empty or missing folder does nothing; a failed recursive delete is logged as
			// a warning and not thrown.
			if (string.IsNullOrEmpty(unpackDir))
			{
				return;
			}

			if (!Directory.Exists(unpackDir))
			{
				return;
			}

			try
			{
				Directory.Delete(unpackDir, true);
			}
			catch (Exception ex)
			{
				Debug.LogWarningFormat("[CoursewareManager] clear courseware data of {0} exception: {1}",
					unpackDir, ex.Message);
			}
		}
		#endregion

		#region 处理消息
		private void OnEquipObjectCreated(string msgName, object msgData)
		{
			// Only a LabObjectId with both entityID and guid set is registered; anything else sent
			// as "Create" is ignored.
			if (msgData == null || !(msgData is LabObjectId))
				return;

			var labId = msgData as LabObjectId;
			if (string.IsNullOrEmpty(labId.entityID) || string.IsNullOrEmpty(labId.guid))
				return;
			LabObjectIdManager.Instance.AddId(labId.entityID, labId.guid);
		}
		#endregion

		#region 装备模板与装备对象创建
		public CourseEquipTemplate CreateEquipTemplate(string guid, CourseEquipObject equipObject)
		{
			// The template has a count of one. Its equipment data takes the given GUID and the
			// object's code and type, and is marked as newly created.
			var srcEquipTemplate = new EquipTemplateData()
			{
				numCount = 1,
			};
			InitEquipmentData(guid, srcEquipTemplate.equipData, equipObject.EquipCode, equipObject.EquipTypeId, true);
			return new CourseEquipTemplateV20(srcEquipTemplate);
		}

		public CourseEquipTemplate CreateEquipTemplate(string equipCode, int equipTypeId)
		{
			var srcEquipTemplate = new EquipTemplateData()
			{
				numCount = 1,
			};
			// Same as the overload above, but with a fresh random GUID.
			InitEquipmentData(System.Guid.NewGuid().ToString(), srcEquipTemplate.equipData, equipCode, equipTypeId, true);
			return new CourseEquipTemplateV20(srcEquipTemplate);
		}
		public CourseEquipTemplate CreateEquipTemplate(CourseEquipTemplateType templateType, bool isNotLimit,
			int numCount, bool isFixed, CourseEquipData equipData)
		{
			// Missing data returns null. Other CourseEquipData types leave the template's default
			// equipData in place, since only CourseEquipDataV20 is copied.
			if (equipData == null)
				return null;

			var srcEquipTemplate = new EquipTemplateData();
			srcEquipTemplate.equipType = templateType;
			srcEquipTemplate.isNotLimit = isNotLimit;
			srcEquipTemplate.numCount = numCount;
			srcEquipTemplate.isFixed = isFixed;
			if (equipData is CourseEquipDataV20)
			{
				CourseEquipDataV20 equipDataV20 = equipData as CourseEquipDataV20;
				var equipJson = equipDataV20.ToJson();
				// The copy goes through a JSON round trip, so the template gets its own EquipData
				// instead of sharing the source object.
				srcEquipTemplate.equipData = JsonMapper.ToObject<EquipData>(equipJson);
			}
			return new CourseEquipTemplateV20(srcEquipTemplate);
		}

		public CourseEquipTemplate CreateEquipTemplate(ModuleDrugData drugData)
		{
			var srcEquipTempalte = new EquipTemplateData()
			{
				numCount = 1,
			};
			// Each missing piece of drug data is logged. It yields a template whose equipment data
			// never went through InitEquipmentData, rather than null.
			if (drugData == null)
			{
				Debug.LogError("[CoursewareManager] drug's dependent equipment is null.");
				return new CourseEquipTemplateV20(srcEquipTempalte);
			}

			if (drugData.MetaData == null ||
				drugData.MetaData.DependentEquipment == null)
			{
				Debug.LogErrorFormat("[CoursewareManager] {0}'s dependent equipment is null.", drugData.Code);
				return new CourseEquipTemplateV20(srcEquipTempalte);
			}

			if (drugData.MetaData.DrugCfg == null)
			{
				Debug.LogErrorFormat("[CoursewareManager] {0}'s ingredient is null.", drugData.Code);
				return new CourseEquipTemplateV20(srcEquipTempalte);
			}

			var equipCode = drugData.MetaData.DependentEquipment.Code;
			// The type id stays 0 when the resource center has no metadata for the code.
			var equipTypeId = 0;
			var metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
			if (metaData != null)
			{
				equipTypeId = metaData.TypeID;
			}

			// The drug configuration ends up in the equipment JSON under LuaData.DrugData.
			InitEquipmentData(System.Guid.NewGuid().ToString(), srcEquipTempalte.equipData, equipCode, equipTypeId, 
				true, null, drugData.MetaData.DrugCfg);
			return new CourseEquipTemplateV20(srcEquipTempalte);
		}

		public CourseEquipObject CreateEquipObject(string equipCode, int equipTypeId)
		{
			var labEquipment = new EquipObjectData();
			InitEquipmentData(System.Guid.NewGuid().ToString(), labEquipment.equipData, equipCode, equipTypeId, true);
			return new CourseEquipObjectV20(labEquipment);
		}

		public CourseEquipObject CreateEquipObject(string guid, CourseEquipTemplate equipTemplate,
			string equipCode, int equipTypeId)
		{
			var labEquipment = new EquipObjectData();
			// The template's JSON and combination name are copied first. InitEquipmentData with
			// newCreate false then overlays GUID, type and metadata fields on the template's
			// values.
			labEquipment.equipData.itemData.commonJsonData.jsonData = equipTemplate.EquipData.CommonJsonData.BaseJsonStr;
			labEquipment.equipData.EquipCombinaName = equipTemplate.EquipData.EquipCombinaName;
			labEquipment.isFixed = equipTemplate.IsFixed;
			labEquipment.equipTemplateGUID = equipTemplate.GUID;
			InitEquipmentData(guid, labEquipment.equipData, equipCode, equipTypeId, false);
			return new CourseEquipObjectV20(labEquipment);
		}

		public CourseEquipObject CreateEquipObject(string guid, string equipCode,
			int equipTypeId, string extLuaData)
		{
			var labEquipment = new EquipObjectData();
			// When extLuaData is not empty, it ends up as LuaData.ExtData in the equipment JSON.
			InitEquipmentData(guid, labEquipment.equipData, equipCode, equipTypeId, true, extLuaData);
			return new CourseEquipObjectV20(labEquipment);
		}

		public CourseEquipObject CreateDrugObject(ModuleDrugData drugData)
		{
			var labEquipment = new EquipObjectData();
			// Mirrors the ModuleDrugData template factory: bad input still returns an object, with
			// its equipment data left blank.
			if (drugData == null)
			{
				Debug.LogError("[CoursewareManager] drug's dependent equipment is null.");
				return new CourseEquipObjectV20(labEquipment);
			}

			if (drugData.MetaData == null ||
				drugData.MetaData.DependentEquipment == null)
			{
				Debug.LogErrorFormat("[CoursewareManager] {0}'s dependent equipment is null.", drugData.Code);
				return new CourseEquipObjectV20(labEquipment);
			}

			if (drugData.MetaData.DrugCfg == null)
			{
				Debug.LogErrorFormat("[CoursewareManager] {0}'s ingredient is null.", drugData.Code);
				return new CourseEquipObjectV20(labEquipment);
			}
			var equipCode = drugData.MetaData.DependentEquipment.Code;
			var equipTypeId = 0;
			var metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
			if (metaData != null)
			{
				equipTypeId = metaData.TypeID;
			}

			InitEquipmentData(System.Guid.NewGuid().ToString(), labEquipment.equipData, equipCode, equipTypeId,
				true, null, drugData.MetaData.DrugCfg);
			return new CourseEquipObjectV20(labEquipment);
		}

		public CourseEquipObject CreateDrugObject(VLabPlatform.AbstractDrugCfg drugCfg)
		{
			// Unlike the ModuleDrugData overload, a null configuration returns null. If the code
			// lookup returns null, that overload logs it and returns an empty object.
			if (drugCfg == null)
			{
				Debug.LogError("[CoursewareManager] drug data is null.");
				return null;
			}

			var drugData = VLabResourceCenter.Instance.GetDrugByCode(drugCfg.Code);
			return CreateDrugObject(drugData);
		}

		public CourseEquipData CreateEquipData(string guid, AbstractEquipmentMetaData metaData)
		{
			var srcEquipData = new EquipData();
			// Missing metadata is logged and gives a wrapper around a blank EquipData instead of
			// null.
			if (metaData == null)
			{
				Debug.LogError("[CoursewareManager] equipment meta data is null.");
				return new CourseEquipDataV20(srcEquipData);
			}

			var equipCode = metaData.Code;
			var equipTypeId = metaData.TypeID;
			InitEquipmentData(guid, srcEquipData, equipCode, equipTypeId, true);
			return new CourseEquipDataV20(srcEquipData);
		}

		/// <summary>
		/// Writes GUID, type id and code into the item fields, then rebuilds the common JSON. An
		/// existing JSON string is parsed and updated; otherwise a new object is started. The
		/// result is serialised back into the same field.
		/// </summary>
		private void InitEquipmentData(string guid, EquipData data, string equipCode, int equipTypeId, 
			bool newCreate, string extLuaData = null, VLabPlatform.AbstractDrugCfg drugCfg = null)
		{
			data.GUID = guid;
			data.itemData.labObjType = equipTypeId;
			data.itemData.classAndABName = equipCode;
			JsonData jsonData = new JsonData();
			if (data.itemData.commonJsonData.jsonData != null)
			{
				jsonData = JsonMapper.ToObject(data.itemData.commonJsonData.jsonData);
			}
			JsonData equipJD = this.CreateEquipmentJsonData(jsonData, guid, equipCode, equipTypeId, newCreate, extLuaData, drugCfg);
			data.itemData.commonJsonData.jsonData = equipJD.ToJson();
		}

		private JsonData CreateEquipmentJsonData(JsonData jsonData, string guid, 
			string equipCode, int equipTypeId, bool newCreate, string extLuaData, VLabPlatform.AbstractDrugCfg drugCfg = null)
		{
			// Keys are overwritten in place on the given object, so any other keys already in the
			// JSON survive.
			jsonData["GUID"] = guid;
			jsonData["LabObjectType"] = equipTypeId;
			JsonData luaData = new JsonData();
			// An existing LuaData object is reused, so earlier Lua fields are kept; NewCreate is
			// always rewritten.
			if (jsonData.ContainsKey("LuaData"))
				luaData = jsonData["LuaData"];
			luaData["NewCreate"] = newCreate;
			if (!string.IsNullOrEmpty(extLuaData))
			{
				luaData["ExtData"] = extLuaData;
			}
			if (drugCfg != null)
			{
				object drugJsonObj = drugCfg.ToJson();
				// Drug data is stored as a JSON object or a string, depending on what ToJson
				// returns; any other type is not stored.
				if (drugJsonObj is JsonData)
				{
					luaData["DrugData"] = drugJsonObj as JsonData;
				}
				else if (drugJsonObj is string)
				{
					luaData["DrugData"] = (drugJsonObj as string);
				}
			}
			jsonData["LuaData"] = luaData;
			var metaData = VLabResourceCenter.Instance.GetEquipmentMetaDataByCode(equipCode);
			// Without metadata for the code, LuaAgent, NumberName, NumberText and ObjName keep
			// whatever values the JSON already had.
			if (metaData != null)
			{
				jsonData["LuaAgent"] = metaData.LuaAgent;
				jsonData["NumberName"] = metaData.NumberName;
				// NumberText comes from LabObjectNumberManager.CalcualteNumber only when a number
				// name exists; otherwise it is set empty.
				if (!string.IsNullOrEmpty(metaData.NumberName))
					jsonData["NumberText"] = LabObjectNumberManager.CalcualteNumber(metaData.NumberName);
				else
					jsonData["NumberText"] = string.Empty;
				jsonData["ObjName"] = string.IsNullOrEmpty(metaData.Name) ? string.Empty : metaData.Name;
			}
			return jsonData;
		}

		#endregion
	}
}
