/*
 * Publishes a name stored earlier through SetParameter on both the Target and Name sockets, then
 * continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCloudTargetName : BasicAction
  {
    private const string TARGET_NAME = "Target";
    private const string TARGET_NAME_NEW = "Name";
    public string imageTargetName = string.Empty;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Console.Log("got cloud target id " + imageTargetName, this);

      // Both sockets receive the same string. It is empty if SetParameter has never been called.
      parameters.SetSocketData(TARGET_NAME, imageTargetName);
      parameters.SetSocketData(TARGET_NAME_NEW, imageTargetName);
      DoNext(mainEvent);
    }

    /// <summary>
    /// Stores the string form of data; a null data throws here.
    /// </summary>
    public override void SetParameter(object data)
    {
      this.imageTargetName = data.ToString();
    }
  }
}
