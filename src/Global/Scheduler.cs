/// <summary>
/// 协程宿主：不属于任何场景对象的协程通过 Scheduler.Instance.StartCoroutine 运行
/// </summary>
public class Scheduler : MonoSingleton<Scheduler>
{
}
