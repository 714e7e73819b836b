/*
 * One enum listing the bolt animation modes: None, Random, Loop and PingPong.
 */
namespace DigitalRuby.LightningBolt
{
    public enum LightningBoltAnimationMode
    {
        None = 0,
        Random = 1,
        Loop = 2,
        PingPong = 3,
    }
}
