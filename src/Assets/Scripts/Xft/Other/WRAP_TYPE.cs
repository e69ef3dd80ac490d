namespace Xft
{
    // 超出曲线时长后的取值方式
    public enum WRAP_TYPE
    {
        DEFAULT, // 停在末尾
        LOOP, // 从头循环
        PINGPONG, // 往返
    }
}
