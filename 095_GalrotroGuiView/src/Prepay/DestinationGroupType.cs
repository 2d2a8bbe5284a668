/*
 * Members take the implicit values 0 to 3, so default(DestinationGroupType) is CustomGroup1.
 */
namespace Galrotro.Gui.View.Prepay
{
  internal enum DestinationGroupType
  {
    CustomGroup1,
    CustomGroup2,
    CustomGroup3,
    CustomGroup4
  }
}
