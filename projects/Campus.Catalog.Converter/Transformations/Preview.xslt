<?xml version="1.0" encoding="utf-8"?>
<!--
  Просмотр продукта (TScormPreviewCommand): dsStorage.xml -> preview.html. Заголовок продукта и дерево узлов по порядку:
  вопросы с ответами (+ - правильный), пары соответствия, тексты, слайды и дополнительные файлы. Тексты узлов - HTML,
  команда снимает с них экранирование после преобразования.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:key name="children" match="Node" use="ParentNodeID" />
  <xsl:key name="type" match="NodeType" use="NodeTypeID" />
  <xsl:key name="node" match="Question|Answer|TextData|Slide|AdditionalFile|TextPair" use="NodeID" />

  <xsl:template match="/NorlavexScormData">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
        <title><xsl:value-of select="Product/TPCode" /></title>
      </head>
      <body>
        <h1><xsl:value-of select="Product/TPCode" /> - <xsl:value-of select="Product/TPKindName" /></h1>
        <p><xsl:value-of select="Product/DiscipCode" /><xsl:text> </xsl:text><xsl:value-of select="Product/DiscipName" /></p>
        <p><xsl:value-of select="Product/Description" /></p>
        <xsl:apply-templates select="Node[not(ParentNodeID)]">
          <xsl:sort select="OrderNumber" data-type="number" />
        </xsl:apply-templates>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="Node">
    <div style="margin-left: 2em">
      <h2><xsl:value-of select="Caption" /> (<xsl:value-of select="key('type', NodeTypeID)/TypeName" />)</h2>
      <xsl:for-each select="key('node', NodeID)[self::Question]"><p><xsl:value-of select="QuestionText" /></p></xsl:for-each>
      <xsl:for-each select="key('node', NodeID)[self::TextData]"><div><xsl:value-of select="HTMLText" /></div></xsl:for-each>
      <xsl:if test="key('node', NodeID)[self::Answer or self::TextPair]">
        <ol>
          <xsl:for-each select="key('node', NodeID)[self::Answer or self::TextPair]">
            <xsl:sort select="Position" data-type="number" />
            <li>
              <xsl:if test="IsRight = 'true'">+ </xsl:if>
              <xsl:value-of select="AnswerText" /><xsl:value-of select="AnswerText1" /><xsl:value-of select="Text1" />
              <xsl:if test="AnswerText2 or Text2"> - <xsl:value-of select="AnswerText2" /><xsl:value-of select="Text2" /></xsl:if>
            </li>
          </xsl:for-each>
        </ol>
      </xsl:if>
      <xsl:for-each select="key('node', NodeID)[self::Slide]"><p><img src="{SlideFileName}" alt="{SlideFileName}" /><xsl:text> </xsl:text><xsl:value-of select="SlideSecond" /> с</p></xsl:for-each>
      <xsl:for-each select="key('node', NodeID)[self::AdditionalFile]"><p><a href="{FileName}"><xsl:value-of select="FileName" /></a></p></xsl:for-each>
      <xsl:apply-templates select="key('children', NodeID)">
        <xsl:sort select="OrderNumber" data-type="number" />
      </xsl:apply-templates>
    </div>
  </xsl:template>
</xsl:stylesheet>
