// Stand-in for the Unity front end, NOT the engine: empty types that the `using static` lines of Sdars.cs and
// StoryConstant.cs name. They have no members and nothing uses them.
internal static class StarMap { }

internal static class Planets { }

internal static class Intro { }

internal static class TextControl { }

internal static class Bridge { }

internal static class Generation { }

internal static class AudioControl { }

internal static class AreaDesign { }
