/*
 * The groups take the values 0 to 3 in the order declared.
 */
namespace UI
{
	/**
	 * 界面分组，按顺序创建根节点，后面的分组显示在前面的上层
	 * */
	public enum SceneGroup
	{
		MAIN,
		FIRST,
		POP,
		FLOAT,
	}
}
