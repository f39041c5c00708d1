/*
 * A Unity scene component that hands its scene layout to services resolved from a static
 * dependency container, plus static helpers that rebuild that container through reflection. Awake
 * passes the host object to the player initializer and gives the scene manager the equipment root
 * and the table's centre and size. Start then calls the initializer's enter hook, which Unity runs
 * after every Awake. The rebuild fills a new container by registering every loaded assembly not
 * filtered out by name prefix or the skip list, stores it in the private static container field,
 * then registers the container within itself.
 */
using ASETool;
using Autofac;
using LabStepComponent;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Threading;
using VLabResource;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Player
{
    [Obsolete]
    public class SceneInitializer : MonoBehaviour
    {
        [SerializeField] private Transform table;
        /// <summary>
        /// The left and right markers' positions set the table size in Awake, so both must be
        /// assigned in the inspector.
        /// </summary>
        [SerializeField] private Transform tableLeft;
        [SerializeField] private Transform tableRight;
        [SerializeField] private Transform equipRoot;
        [SerializeField] private Transform uiRoot;

        [SerializeField] private Transform sceneUIRoot;
        
        /// <summary>
        /// Static, so the value is shared by every instance and every scene load.
        /// </summary>
        private static bool isContainerInited = false;

        /// <summary>
        /// Created unsignalled, so the first wait blocks until some thread calls Set.
        /// </summary>
        private static AutoResetEvent autoEvent = new AutoResetEvent(false);

        /// <summary>
        /// Assembly names are matched exactly against these keys, and matching assemblies are
        /// skipped during registration; only the keys are read.
        /// </summary>
        private static Dictionary<string, bool> _thirdPartDlls = new Dictionary<string, bool>
        {
            {"Boo.Lang.Parser", true},
            {"Boo.Lang", true},
            {"Boo.Lang.Compiler", true},
            {"SyntaxTree.VisualStudio.Unity.Messaging", true},
            {"ExCSS.Unity", true},
            {"SharpFont", true},
            {"HyperlinkPlugin", true},
            {"FlyingText3D", true},
            {"TextMeshPro-2017.3-Runtime", true},
            {"websocket-sharp", true},
            {"log4net", true},
            {"QuickRope", true},
            {"LiquidVolume", true},
            {"Gas", true},
            {"Fenmo", true},
            {"VLLogWriter", true},
            {"VLLogMgr", true},
            {"NdGui", true},
            {"Microsoft.Contracts", true},
            {"LitJson", true},
            {"Ionic.Zip", true},
            {"DOTween46", true},
            {"DOTween", true},
            {"Community.CsharpSqlite.Unity.SQLiteClient", true},
            {"Community.CsharpSqlite.Unity", true},
            {"Tomato", true},
            {"nunit.framework", true},
            {"HighlightingSystem", true},
            {"Microsoft.Practices.ServiceLocation", true},
            {"ChnCharInfo", true},
            {"IniAnalyze", true},
            {"QuickGraph", true},
            {"NLua", true},
            {"KeraLua", true},
        };

        private void Awake()
        {
            var initializer = Autofac.DependencyInjection.Container.Resolve<IPlayerInitializer>();
            if (initializer != null)
            {
                initializer.OnInitialize(gameObject);
            }

            var sceneMgr = Autofac.DependencyInjection.Container.Resolve<ISceneManager>();
            sceneMgr.EquipRoot = equipRoot;
            sceneMgr.TableCenter = table.position;
            // Width is right minus left on x, depth is left minus right on z: left at (-1, 0, 0.5)
            // and right at (1, 0, -0.5) give (2, 1).
            sceneMgr.TableSize = new Vector2(tableRight.position.x - tableLeft.position.x, tableLeft.position.z - tableRight.position.z);
        }

        private void Start()
        {
            var initializer = Autofac.DependencyInjection.Container.Resolve<IPlayerInitializer>();
            if (initializer != null)
            {
                initializer.OnEnter(gameObject);
            }
        }

        private static void WaitDendencyInitComplete()
        {
            // Blocks the caller until the event is signalled; the auto-reset then lets only one
            // waiter through per signal.
            autoEvent.WaitOne();
        }
        

        private static void DependencyInitHack()
        {
            // Reads the private static field by reflection; if it is absent, nothing is rebuilt.
            var containerField = typeof(Autofac.DependencyInjection).GetField("container", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            Autofac.ContainerBuilder buildder;
            Autofac.ContainerBuilder builder2;
            if (containerField != null)
            {
                buildder = new ContainerBuilder();
                // Build returns null when RegisterAssembly is not found, and that null is what
                // gets stored here.
                containerField.SetValue(null, Build(new Autofac.AutofacHelper(), buildder));

                builder2 = new ContainerBuilder();
                // Registers the container as an instance inside itself, so it can be resolved
                // through itself after Update.
                builder2.RegisterInstance(containerField.GetValue(null) as Autofac.IContainer);
                builder2.Update(containerField.GetValue(null) as Autofac.IContainer);
            }
        }

        private static Autofac.IContainer Build(Autofac.AutofacHelper helper, ContainerBuilder builder)
        {
            var buildMethod = typeof(Autofac.AutofacHelper).GetMethod("RegisterAssembly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (buildMethod != null)
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    String name = assembly.GetName().Name;
                    // Prefix tests are case-sensitive and also catch any other assembly whose name
                    // starts with these words.
                    if (name.StartsWith("Unity") || name.StartsWith("System") || name.StartsWith("mscorlib") || name.StartsWith("BulletUnity") || name.StartsWith("I18") || name.StartsWith("Mono"))
                        continue;

                    if (_thirdPartDlls.ContainsKey(name)) continue;

                    buildMethod.Invoke(helper, new object[] { assembly, builder });
                }

                // Builds only after every remaining assembly has been registered into the builder.
                return builder.Build();
            }

            return null;
        }
    }
}
