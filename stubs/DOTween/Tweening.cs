// Stand-in for DOTween (DG.Tweening): the scripts only name its namespace in a using directive; no member is used.
namespace DG.Tweening
{
}
