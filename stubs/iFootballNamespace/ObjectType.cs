// Stand-in for the ObjectType enum of the outside project that scriptFireballEmitter.cs imports: its kind of misc projectile.
namespace iFootballNamespace { public enum ObjectType { BALL_MISC = 2 } }
