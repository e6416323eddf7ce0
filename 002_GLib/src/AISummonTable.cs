using System.Collections.Generic;

public class AISummonEntry
{
}

public class AISummonTable : GUtTableLoader
{
}
