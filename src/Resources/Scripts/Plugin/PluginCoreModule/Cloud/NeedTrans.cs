// 云层过场的类型：CloudView只留了一个这个类型的字段（m_need_trans），不读写它的成员
public class NeedTrans
{
}
