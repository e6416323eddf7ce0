using System.Collections.Generic;

public class AIBehaviorEntry
{
}

public class AIBehaviorTable : GUtTableLoader
{
}
