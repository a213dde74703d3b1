create table product(product_id integer, product_name text, code text);
create table item(item_id integer, product_id integer, item_name text);
create table result(result_id integer, product_id integer, sn text, test_time text, station text, oper text, final_result text);
create table result_item(result_id integer, item_id integer, item_value text);
